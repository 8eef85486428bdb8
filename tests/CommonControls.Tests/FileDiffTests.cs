/*
 * Checks FileDiffHelper's line-by-line comparison of two frame lists, where each line stands for
 * one frame and frames are numbered from 1. It writes two six-line files into a fresh temp folder
 * and diffs them. It then checks the change list for each source, the size of the change, and how
 * both sources map onto one shared timeline. A missing second file gives null.
 */
using System.IO;
using System.Linq;
using CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff;
using Xunit;
using Diff = CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff.FileDiffHelper.DiffResult.Diff;

namespace CommonControls.Tests
{
    public class FileDiffTests
    {
        [Fact]
        public void TwoFrameListsGiveChangedRemovedAndAddedFramesOnOneTimeline()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "filediff_" + Path.GetRandomFileName())).FullName;
            var f1 = Path.Combine(dir, "source1.txt");
            var f2 = Path.Combine(dir, "source2.txt");
            File.WriteAllLines(f1, new[] { "aaaa", "bbbb", "cccc", "dddd", "eeee", "ffff" });
            File.WriteAllLines(f2, new[] { "aaaa", "bbbb", "ccXc", "dddd", "ffff", "gggg" });

            // The second and fourth arguments are the frame counts of each file, 6 and 6.
            var rs = FileDiffHelper.GetFileDifferences(f1, 6, f2, 6);

            Assert.Equal(new[] { Diff.DiffType.Changed, Diff.DiffType.Added, Diff.DiffType.Removed }, rs.source1.Select(d => d.diffType).ToArray());
            Assert.Equal(new[] { Diff.DiffType.Changed, Diff.DiffType.Removed, Diff.DiffType.Added }, rs.source2.Select(d => d.diffType).ToArray());
            // Frame 3 changed by one character in four.
            Assert.Equal(3, rs.source1[0].frameNoStart);
            // One character in four differs between cccc and ccXc, so 1 / 4 gives 25 percent.
            Assert.Equal(25, rs.source1[0].maxDiffMagnitudeInPercent);
            // Source1's frame 5 has no match; source2's frame 6 is new after it.
            Assert.Equal(5, rs.source1[1].frameNoStart);
            Assert.Equal(6, rs.source2[2].frameNoStart);
            // Timeline: 7 positions; "ffff" (source1 frame 6, source2 frame 5) sits at position 6.
            Assert.Equal(6, rs.positionMapping_source1.sourceToTimeline[6]);
            Assert.Equal(6, rs.positionMapping_source2.sourceToTimeline[5]);
            // Timeline position 5 holds eeee, which source2 lacks, so it maps back to no frame,
            // shown as -1.
            Assert.Equal(-1, rs.positionMapping_source2.timelineToSource[5]);

            // A missing file gives null rather than an exception.
            Assert.Null(FileDiffHelper.GetFileDifferences(f1, 6, Path.Combine(dir, "missing.txt"), 6));
        }
    }
}
