/*
 * Records one block of differences between two files: each side's start offset and size, plus the
 * changed lines on each side. Each add call appends to two parallel lists, one of line numbers and
 * one of LineChange records. Both lists are created lazily, so they stay the same length and in
 * the same order. The percentage fields are only declared or initialised here; nothing in this
 * class computes them.
 */
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.DiffPatchParser
{
    public class ChangeBlock
    {
        /// <summary>
        /// Not set by this class, so it stays 0 unless a caller assigns it.
        /// </summary>
        public double maxChangesAsPercent { get; set; }
        public List<double> lineChangeAsPercent { get; set; }

        public BlockInfo file1BlockInfo { get; set; }
        public BlockInfo file2BlockInfo { get; set; }

        /// <summary>
        /// Null until the first add for that side, unlike lineChangeAsPercent, which the
        /// constructor creates.
        /// </summary>
        public List<int> file1LineChanges { get; set; }
        public List<int> file2LineChanges { get; set; }

        public List<LineChange> file1LineChangesInfo { get; set; }
        public List<LineChange> file2LineChangesInfo { get; set; }
        /// <summary>
        /// Creates both lists on first use, then appends in step. Duplicate line numbers are kept,
        /// and magnitude stays 0.
        /// </summary>
        public void AddFile1Change(int iLineNumber, string sLineContent)
        {
            if (file1LineChanges is null)
                file1LineChanges = new List<int>();
            if (file1LineChangesInfo is null)
                file1LineChangesInfo = new List<LineChange>();
            file1LineChangesInfo.Add(new LineChange()
            {
                lineNumber = iLineNumber,
                lineContent = sLineContent
            });
            file1LineChanges.Add(iLineNumber);
        }

        public void AddFile2Change(int iLineNumber, string sLineContent)
        {
            if (file2LineChanges is null)
                file2LineChanges = new List<int>();
            if (file2LineChangesInfo is null)
                file2LineChangesInfo = new List<LineChange>();
            file2LineChangesInfo.Add(new LineChange()
            {
                lineNumber = iLineNumber,
                lineContent = sLineContent
            });
            file2LineChanges.Add(iLineNumber);
        }

        /// <summary>
        /// Copies only the number and content, so the passed-in magnitude is not kept.
        /// </summary>
        public void AddFile1Change(LineChange lineChange)
        {
            AddFile1Change(lineChange.lineNumber, lineChange.lineContent);
        }

        public void AddFile2Change(LineChange lineChange)
        {
            AddFile2Change(lineChange.lineNumber, lineChange.lineContent);
        }

        /// <summary>
        /// For example, ChangeBlock(10, 3, 12, 4) gives file 1 a block starting at offset 10 of
        /// size 3, and file 2 one starting at 12 of size 4.
        /// </summary>
        public ChangeBlock(int iStartOffset1, int iBlockSize1, int iStartOffset2, int iBlockSize2)
        {
            file1BlockInfo = new BlockInfo() {
                startOffset = iStartOffset1,
                blockSize = iBlockSize1
            };
            file2BlockInfo = new BlockInfo() {
                startOffset = iStartOffset2,
                blockSize = iBlockSize2
            };
            lineChangeAsPercent = new List<double>();
        }

        public class BlockInfo
        {
            public int startOffset { get; set; }
            public int blockSize { get; set; }
        }

        public class LineChange
        {
            public int lineNumber { get; set; }
            public string lineContent { get; set; }
            public double magnitude { get; set; }
        }
    }
}
