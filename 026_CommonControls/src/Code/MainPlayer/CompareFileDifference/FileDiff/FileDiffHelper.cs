/*
 * Turns a line-based diff of two files into an aligned timeline where each source's frames sit at
 * shared positions, with gap slots inserted where one side has no matching frames.
 * GetFileDifferences walks the parser's change blocks in order and hands each to one of three
 * handlers. Each handler appends a paired Diff to both source lists and advances two running
 * offsets, which count the gap slots inserted into each source so far. Source 1's frame total plus
 * its final offset gives the timeline length. GetTimelinePosToFilePosMapping then turns each
 * source's Diff list into lookup tables between timeline positions and file frames.
 */
using CommonControls.Code.MainPlayer.DiffPatchParser;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using static CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff.FileDiffHelper.DiffResult;

namespace CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff
{
	/*
	 * From the diff and patch result, build a FileDiffHelper.DiffResult object to be used for all related comparison operation
	 */
	public class FileDiffHelper
	{
		#region Convert DiffPatchParser result to FileDiffHelper.DiffResult

		private static void HandlerAdd(ChangeBlock cb, DiffResult rs, ref long timelinePosIndexOffset_source1, ref long timelinePosIndexOffset_source2)
		{
			var fileLineChanges = cb.file2LineChanges;
			// A block without file 2 lines adds no entries and leaves both offsets unchanged.
			if (fileLineChanges.IsNullOrEmpty()) return;
			int firstPos = fileLineChanges.First();
			int totalChanges = fileLineChanges.Count;
			// The startOffset terms cancel, leaving firstPos - 1 + offset2 - offset1. That is the
			// slot just before the gap on the timeline, turned back into a source 1 frame by
			// removing the gap slots source 1 already holds.
			long timelinePosIndexOffset_source1_value = cb.file1BlockInfo.startOffset + (firstPos - cb.file1BlockInfo.startOffset) - timelinePosIndexOffset_source1 + timelinePosIndexOffset_source2 - 1;

			// File 2 positions become timeline positions by adding the gap slots that earlier
			// blocks inserted into source 2.
			long timelinePosIndexStart = (firstPos) + timelinePosIndexOffset_source2;
			var source1 = new DiffResult.Diff()
			{
				sourceType = Diff.SourceType.Source1,
				diffType = Diff.DiffType.Removed,
				frameNoStart = null,
				frameNoEnd = null,
				frameNoBefore = timelinePosIndexOffset_source1_value,
				frameNoAfter = timelinePosIndexOffset_source1_value + 1,
				timelinePosIndexStart = timelinePosIndexStart,
				timelinePosIndexEnd = timelinePosIndexStart + (totalChanges - 1)
			};
			var source2 = new DiffResult.Diff()
			{
				sourceType = Diff.SourceType.Source2,
				diffType = Diff.DiffType.Added,
				frameNoStart = firstPos,
				frameNoEnd = firstPos + (totalChanges - 1),
				timelinePosIndexStart = timelinePosIndexStart,
				timelinePosIndexEnd = timelinePosIndexStart + (totalChanges - 1)
			};
			// Neighbour frames are clamped so they are never below 0.
			source2.frameNoBefore = Math.Max(0, (long)(source2.frameNoStart - 1));
			source2.frameNoAfter = Math.Max(0, (long)(source2.frameNoEnd + 1));
			rs.source1.Add(source1);
			rs.source2.Add(source2);
			// Source 1 now holds totalChanges more gap slots, so every later file 1 position
			// shifts that far along the timeline.
			timelinePosIndexOffset_source1 = timelinePosIndexOffset_source1 + totalChanges;
		}
		/// <summary>
		/// Mirror of HandlerAdd for lines found only in file 1. Source 1 gets the Added entry with
		/// real frames, source 2 gets a Removed placeholder, and the source 2 offset grows by the
		/// block size.
		/// </summary>
		private static void HandleRemove(ChangeBlock cb, DiffResult rs, ref long timelinePosIndexOffset_source1, ref long timelinePosIndexOffset_source2)
		{
			var fileLineChanges = cb.file1LineChanges;
			if (fileLineChanges.IsNullOrEmpty()) return;
			int firstPos = fileLineChanges.First();
			int totalChanges = fileLineChanges.Count();

			// Simplifies to firstPos - 1 + offset1 - offset2, the source 2 frame just before the
			// gap.
			long timelinePosIndexOffset_source2_value = cb.file2BlockInfo.startOffset + (firstPos - cb.file2BlockInfo.startOffset) - timelinePosIndexOffset_source2 + timelinePosIndexOffset_source1 - 1;

			long timelinePosIndexStart = (firstPos) + timelinePosIndexOffset_source1;
			var source2 = new DiffResult.Diff()
			{
				sourceType = Diff.SourceType.Source2,
				diffType = Diff.DiffType.Removed,
				frameNoStart = null,
				frameNoEnd = null,
				frameNoBefore = timelinePosIndexOffset_source2_value,
				frameNoAfter = timelinePosIndexOffset_source2_value + 1,
				timelinePosIndexStart = timelinePosIndexStart,
				timelinePosIndexEnd = timelinePosIndexStart + (totalChanges - 1)
			};
			var source1 = new DiffResult.Diff()
			{
				sourceType = Diff.SourceType.Source1,
				diffType = Diff.DiffType.Added,
				frameNoStart = firstPos,
				frameNoEnd = firstPos + (totalChanges - 1),
				timelinePosIndexStart = timelinePosIndexStart,
				timelinePosIndexEnd = timelinePosIndexStart + (totalChanges - 1)
			};
			source1.frameNoBefore = Math.Max(0, (long)(source1.frameNoStart - 1));
			source1.frameNoAfter = Math.Max(0, (long)(source1.frameNoEnd + 1));
			rs.source1.Add(source1);
			rs.source2.Add(source2);
			timelinePosIndexOffset_source2 = timelinePosIndexOffset_source2 + totalChanges;
		}
		/// <summary>
		/// Handles a block with lines on both sides. Both entries start at the same timeline slot
		/// and span as many slots as the longer side. Each keeps its own frame range, and both
		/// share the block's change magnitudes.
		/// </summary>
		private static void HandleChanged(ChangeBlock cb, DiffResult rs, ref long timelinePosIndexOffset_source1, ref long timelinePosIndexOffset_source2)
		{
			// GetFileDifferences routes blocks with an empty side to the other handlers, so these
			// guards only matter for direct calls.
			if (cb.file1LineChanges.IsNullOrEmpty()) return;
			if (cb.file2LineChanges.IsNullOrEmpty()) return;

			var diffType = Diff.DiffType.Changed;
			int totalChanges_source1 = cb.file1LineChanges.Count;
			int totalChanges_source2 = cb.file2LineChanges.Count;
			// Example: 3 lines in file 1 against 5 in file 2 give a span of 5 slots, and the last
			// 2 of those have no source 1 frame.
			int actualTotalChanges = Math.Max(cb.file1LineChanges.Count, cb.file2LineChanges.Count);
			int file1_firstPos = cb.file1LineChanges.First();
			int file2_firstPos = cb.file2LineChanges.First();

			long timelinePosIndexStart = (file1_firstPos) + timelinePosIndexOffset_source1;
			double maxChangesAsPercent = cb.maxChangesAsPercent;
			var lineChangeAsPercent = cb.lineChangeAsPercent;
			var source2 = new DiffResult.Diff()
			{
				sourceType = Diff.SourceType.Source2,
				diffType = diffType,
				frameNoStart = file2_firstPos,
				frameNoEnd = file2_firstPos + (cb.file2LineChanges.Count - 1),
				timelinePosIndexStart = timelinePosIndexStart,
				timelinePosIndexEnd = timelinePosIndexStart + (actualTotalChanges - 1),
				maxDiffMagnitudeInPercent = maxChangesAsPercent,
				diffMagnitudesInPercentPerFrame = lineChangeAsPercent
			};
			source2.frameNoBefore = Math.Max(0, (long)(source2.frameNoStart - 1));
			source2.frameNoAfter = Math.Max(0, (long)(source2.frameNoEnd + 1));

			var source1 = new DiffResult.Diff()
			{
				sourceType = Diff.SourceType.Source1,
				diffType = diffType,
				frameNoStart = file1_firstPos,
				frameNoEnd = file1_firstPos + (cb.file1LineChanges.Count - 1),
				timelinePosIndexStart = timelinePosIndexStart,
				timelinePosIndexEnd = timelinePosIndexStart + (actualTotalChanges - 1),
				maxDiffMagnitudeInPercent = maxChangesAsPercent,
				diffMagnitudesInPercentPerFrame = lineChangeAsPercent
			};
			source1.frameNoBefore = Math.Max(0, (long)(source1.frameNoStart - 1));
			source1.frameNoAfter = Math.Max(0, (long)(source1.frameNoEnd + 1));
			rs.source1.Add(source1);
			rs.source2.Add(source2);
			// Only the shorter side receives gap slots, as many as the difference in line counts.
			// In the 3-versus-5 example the source 1 offset grows by 2; equal counts change
			// neither offset.
			if (totalChanges_source2 > totalChanges_source1)
			{
				timelinePosIndexOffset_source1 = timelinePosIndexOffset_source1 + (totalChanges_source2 - totalChanges_source1);
			}
			else if (totalChanges_source1 > totalChanges_source2)
			{
				timelinePosIndexOffset_source2 = timelinePosIndexOffset_source2 + (totalChanges_source1 - totalChanges_source2);
			}
		}
		/// <summary>
		/// Builds both lookup tables for one source, with timeline positions starting at 1.
		/// Unchanged stretches between diffs map one-to-one in sequence, and frame-bearing diff
		/// slots map to frameNoStart onward. Slots with no frame map to -1 and are left out of the
		/// reverse table. Diffs must be in ascending timeline order without overlap, because
		/// Dictionary.Add throws on a repeated key.
		/// </summary>
		private static PositionMapping GetTimelinePosToFilePosMapping(List<Diff> diffs, long totalNoOfFramesInTimeline)
		{
			PositionMapping mapping = new PositionMapping();
			var source2Pos = new Dictionary<long, long>();
			var source2PosReverse = new Dictionary<long, long>();

			long startTimelinePos = 1;
			long startSource2Pos = 1;
			long lastTimelinePosIndex = 1;
			long lastMappedPos = 0;

			for (int i = 0; i < diffs.Count; i++)
			{
				var diff = diffs[i];
				if (i > 0)
				{
					var lastDiff = diffs[i - 1];
					startTimelinePos = lastDiff.timelinePosIndexEnd + 1;
					// After a diff, the unchanged run resumes at the frame following it. For a
					// placeholder, that is the frame after its gap.
					startSource2Pos = lastDiff.frameNoAfter;
				}
				int noOfPosWithoutMatching = 0;
				//insert all the non changed pos
				for (long timelinePos = startTimelinePos; timelinePos < diff.timelinePosIndexStart; timelinePos++)
				{
					long source2_mappedPos = startSource2Pos + noOfPosWithoutMatching;
					source2Pos.Add(timelinePos, source2_mappedPos);
					source2PosReverse.Add(source2_mappedPos, timelinePos);
					lastMappedPos = source2_mappedPos;
					noOfPosWithoutMatching++;
				}

				//handle the diff part
				long? diffLength = diff.frameNoEnd - diff.frameNoStart;

				// diffLength is null for a placeholder, so every slot in it maps to -1. Otherwise,
				// slots beyond the side's own frame count also map to -1; these are the padding of
				// a Changed block.
				int diffPosCount = 0;

				for (long timelinePos = diff.timelinePosIndexStart; timelinePos <= diff.timelinePosIndexEnd; timelinePos++)
				{
					if (!diffLength.HasValue)
					{
						source2Pos.Add(timelinePos, -1);
					}
					else
					{
						long diffUsefulDiff = (timelinePos - diff.timelinePosIndexStart);
						if (diffUsefulDiff > diffLength && diffLength.HasValue)
						{
							source2Pos.Add(timelinePos, -1);
						}
						else
						{
							long source2_mappedPos = (long)diff.frameNoStart + diffPosCount;
							source2Pos.Add(timelinePos, source2_mappedPos);
							source2PosReverse.Add(source2_mappedPos, timelinePos);
							lastMappedPos = source2_mappedPos;
							diffPosCount++;
						}
					}
				}
				lastTimelinePosIndex = diff.timelinePosIndexEnd;
			}
			int noOfPosWithoutMatching2 = 0;
			// Once diffs exist, the tail starts one slot after the last diff and one frame after
			// the last mapped frame. Placeholder slots never move lastMappedPos, so a gap consumes
			// no frame numbers. With no diffs the result is an identity mapping. Continuing the
			// HandlerAdd example for source 1 (6 frames, timeline 8): slots 1..3 map to frames
			// 1..3, slots 4..5 map to -1, and slots 6..8 map to frames 4..6.
			if (diffs.Count > 0)
			{
				lastTimelinePosIndex++;
				lastMappedPos++;
			}
			else
			{
				lastMappedPos = 1;
			}
			//insert the rest of the position
			for (long timelinePos = lastTimelinePosIndex; timelinePos <= totalNoOfFramesInTimeline; timelinePos++)
			{
				long source2_mappedPos = lastMappedPos + noOfPosWithoutMatching2;
				source2Pos.Add(timelinePos, source2_mappedPos);
				source2PosReverse.Add(source2_mappedPos, timelinePos);
				noOfPosWithoutMatching2++;
			}
			mapping.timelineToSource = source2Pos;
			mapping.sourceToTimeline = source2PosReverse;
			return mapping;
		}

		/// <summary>
		/// Returns null when the parser reports failure. Otherwise it returns a DiffResult holding
		/// one paired entry per handled block in each source list.
		/// </summary>
		public static DiffResult GetFileDifferences(
			string file1,
			long file1_totalNoOfFrames,
			string file2,
			long file2_totalNoOfFrames
			)
		{
			var jalletor = new DiffPatchParser.DiffPatchParser();
			double minChangeToConsider = 0;
			var parseResult = jalletor.Parse(file1, file2, minChangeToConsider);
			if (parseResult.success)
			{
				var rs = new DiffResult();
				rs.totalNoOfFrames_source1 = file1_totalNoOfFrames;
				rs.totalNoOfFrames_source2 = file2_totalNoOfFrames;
				long timelinePosIndexOffset_source1 = 0;
				long timelinePosIndexOffset_source2 = 0;
				// Blocks are processed in parser order, and the offsets carry from one block to
				// the next, so each block's timeline start depends on every block before it.
				for (int cbi = 0; cbi < parseResult.changeBlocks.Count; cbi++)
				{
					var cb = parseResult.changeBlocks[cbi];
					DiffResult.Diff.DiffType diffType = DiffResult.Diff.DiffType.Added;
					// Lines on both sides means Changed, no file 1 lines means Added, and anything
					// else means Removed. A block empty on both sides falls to Added, where
					// HandlerAdd returns without adding anything.
					if (!cb.file1LineChanges.IsNullOrEmpty() && !cb.file2LineChanges.IsNullOrEmpty())
					diffType = DiffResult.Diff.DiffType.Changed;
					else if (cb.file1LineChanges.IsNullOrEmpty()) 
						diffType = DiffResult.Diff.DiffType.Added;
					else
						diffType = DiffResult.Diff.DiffType.Removed;

					if (diffType == DiffResult.Diff.DiffType.Added)
					{
						HandlerAdd(cb, rs, ref timelinePosIndexOffset_source1, ref timelinePosIndexOffset_source2);
					}
					else if (diffType == DiffResult.Diff.DiffType.Removed)
					{
						HandleRemove(cb, rs, ref timelinePosIndexOffset_source1, ref timelinePosIndexOffset_source2);
					}
					else if (diffType == DiffResult.Diff.DiffType.Changed)
					{
						HandleChanged(cb, rs, ref timelinePosIndexOffset_source1, ref timelinePosIndexOffset_source2);
					}
				}
				// The final offsets are the total gap slots in each source. Source 1 frames plus
				// its gaps give the shared timeline length used for both mappings.
				rs.timelinePosIndexOffset_source1 = timelinePosIndexOffset_source1;
				rs.timelinePosIndexOffset_source2 = timelinePosIndexOffset_source2;
				//build the mapping between source and timeline position
				var totalNoOfFramesInTimeline = rs.totalNoOfFrames_source1 + timelinePosIndexOffset_source1;

				rs.positionMapping_source1 = GetTimelinePosToFilePosMapping(rs.source1, totalNoOfFramesInTimeline);
				rs.positionMapping_source2 = GetTimelinePosToFilePosMapping(rs.source2, totalNoOfFramesInTimeline);
				return rs;

			}
			else
			{
				return null;
			}
		}
		#endregion
		/// <summary>
		/// Result of one comparison: paired Diff lists per source, the input frame totals, the
		/// final gap offsets and per-source position mappings. Setters raise a change notification
		/// only when the value differs.
		/// </summary>
		public class DiffResult : ObjectWithApplyDefaultValue
		{
			#region Properties
			private List<Diff> _source1;
			private List<Diff> _source2;
			private long _totalNoOfFrames_source1;
			private long _totalNoOfFrames_source2;
			private PositionMapping _positionMapping_source1;
			private PositionMapping _positionMapping_source2;
			private long _timelinePosIndexOffset_source1;
			private long _timelinePosIndexOffset_source2;
			public List<Diff> source1
			{
				get
				{
					return _source1;
				}

				set
				{
					if (Object.Equals(_source1, value))
						return;
					_source1 = value;
					OnPropertyChanged(nameof(source1));
				}
			}
			public List<Diff> source2
			{
				get
				{
					return _source2;
				}

				set
				{
					if (Object.Equals(_source2, value))
						return;
					_source2 = value;
					OnPropertyChanged(nameof(source2));
				}
			}
			public long totalNoOfFrames_source1
			{
				get
				{
					return _totalNoOfFrames_source1;
				}

				set
				{
					if (_totalNoOfFrames_source1 == value)
						return;
					_totalNoOfFrames_source1 = value;
					OnPropertyChanged(nameof(totalNoOfFrames_source1));
				}
			}
			public long totalNoOfFrames_source2
			{
				get
				{
					return _totalNoOfFrames_source2;
				}

				set
				{
					if (_totalNoOfFrames_source2 == value)
						return;
					_totalNoOfFrames_source2 = value;
					OnPropertyChanged(nameof(totalNoOfFrames_source2));
				}
			}
			public PositionMapping positionMapping_source1
			{
				get
				{
					return _positionMapping_source1;
				}

				set
				{
					if (Object.Equals(_positionMapping_source1, value))
						return;
					_positionMapping_source1 = value;
					OnPropertyChanged(nameof(positionMapping_source1));
				}
			}
			public PositionMapping positionMapping_source2
			{
				get
				{
					return _positionMapping_source2;
				}

				set
				{
					if (Object.Equals(_positionMapping_source2, value))
						return;
					_positionMapping_source2 = value;
					OnPropertyChanged(nameof(positionMapping_source2));
				}
			}
			public long timelinePosIndexOffset_source1
			{
				get
				{
					return _timelinePosIndexOffset_source1;
				}

				set
				{
					if (_timelinePosIndexOffset_source1 == value)
						return;
					_timelinePosIndexOffset_source1 = value;
					OnPropertyChanged(nameof(timelinePosIndexOffset_source1));
				}
			}
			public long timelinePosIndexOffset_source2
			{
				get
				{
					return _timelinePosIndexOffset_source2;
				}

				set
				{
					if (_timelinePosIndexOffset_source2 == value)
						return;
					_timelinePosIndexOffset_source2 = value;
					OnPropertyChanged(nameof(timelinePosIndexOffset_source2));
				}
			}
			#endregion
			/// <summary>
			/// The lists are created up front because the handlers append to them directly.
			/// </summary>
			public DiffResult()
			{
				source1 = new List<Diff>();
				source2 = new List<Diff>();
			}
			/// <summary>
			/// One side of a paired difference; both entries of a pair share the inclusive
			/// timelinePosIndexStart..End range. Added and Changed entries carry this side's frame
			/// range. A Removed entry leaves frameNoStart and frameNoEnd null and marks a gap
			/// between frameNoBefore and frameNoAfter.
			/// </summary>
			public class Diff : ObjectWithApplyDefaultValue
			{
				#region Properties
				private long _timelinePosIndexStart;
				private long _timelinePosIndexEnd;
				private long? _frameNoStart;
				private long? _frameNoEnd;
				private long _frameNoBefore;
				private long _frameNoAfter;
				private DiffType _diffType;
				private SourceType _sourceType;
				/// <summary>
				/// Set only for Changed entries, from the block's maximum and per-line percentages;
				/// null otherwise.
				/// </summary>
				private double? _maxDiffMagnitudeInPercent;
				private List<double> _diffMagnitudesInPercentPerFrame;
				public long timelinePosIndexStart
				{
					get
					{
						return _timelinePosIndexStart;
					}

					set
					{
						if (_timelinePosIndexStart == value)
							return;
						_timelinePosIndexStart = value;
						OnPropertyChanged(nameof(timelinePosIndexStart));
					}
				}
				public long timelinePosIndexEnd
				{
					get
					{
						return _timelinePosIndexEnd;
					}

					set
					{
						if (_timelinePosIndexEnd == value)
							return;
						_timelinePosIndexEnd = value;
						OnPropertyChanged(nameof(timelinePosIndexEnd));
					}
				}
				public long? frameNoStart
				{
					get
					{
						return _frameNoStart;
					}

					set
					{
						if (Object.Equals(_frameNoStart, value))
							return;
						_frameNoStart = value;
						OnPropertyChanged(nameof(frameNoStart));
					}
				}
				public long? frameNoEnd
				{
					get
					{
						return _frameNoEnd;
					}

					set
					{
						if (Object.Equals(_frameNoEnd, value))
							return;
						_frameNoEnd = value;
						OnPropertyChanged(nameof(frameNoEnd));
					}
				}
				public long frameNoBefore
				{
					get
					{
						return _frameNoBefore;
					}

					set
					{
						if (_frameNoBefore == value)
							return;
						_frameNoBefore = value;
						OnPropertyChanged(nameof(frameNoBefore));
					}
				}
				public long frameNoAfter
				{
					get
					{
						return _frameNoAfter;
					}

					set
					{
						if (_frameNoAfter == value)
							return;
						_frameNoAfter = value;
						OnPropertyChanged(nameof(frameNoAfter));
					}
				}
				public DiffType diffType
				{
					get
					{
						return _diffType;
					}

					set
					{
						if (_diffType == value)
							return;
						_diffType = value;
						OnPropertyChanged(nameof(diffType));
					}
				}
				public SourceType sourceType
				{
					get
					{
						return _sourceType;
					}

					set
					{
						if (_sourceType == value)
							return;
						_sourceType = value;
						OnPropertyChanged(nameof(sourceType));
					}
				}
				public double? maxDiffMagnitudeInPercent
				{
					get
					{
						return _maxDiffMagnitudeInPercent;
					}

					set
					{
						if (Object.Equals(_maxDiffMagnitudeInPercent, value))
							return;
						_maxDiffMagnitudeInPercent = value;
						OnPropertyChanged(nameof(maxDiffMagnitudeInPercent));
					}
				}
				public List<double> diffMagnitudesInPercentPerFrame
				{
					get
					{
						return _diffMagnitudesInPercentPerFrame;
					}

					set
					{
						if (Object.Equals(_diffMagnitudesInPercentPerFrame, value))
							return;
						_diffMagnitudesInPercentPerFrame = value;
						OnPropertyChanged(nameof(diffMagnitudesInPercentPerFrame));
					}
				}
				#endregion
				public enum DiffType
				{
					Added,
					Removed,
					Changed
				}
				public enum SourceType
				{
					Source1,
					Source2
				}
			}
			/// <summary>
			/// timelineToSource holds an entry for each timeline slot, with -1 where the source has
			/// no frame. sourceToTimeline holds only real frames.
			/// </summary>
			public class PositionMapping : ObjectWithApplyDefaultValue
			{
				#region Properties
				private Dictionary<long, long> _timelineToSource;
				private Dictionary<long, long> _sourceToTimeline;
				public Dictionary<long, long> timelineToSource
				{
					get
					{
						return _timelineToSource;
					}

					set
					{
						if (Object.Equals(_timelineToSource, value))
							return;
						_timelineToSource = value;
						OnPropertyChanged(nameof(timelineToSource));
					}
				}
				public Dictionary<long, long> sourceToTimeline
				{
					get
					{
						return _sourceToTimeline;
					}

					set
					{
						if (Object.Equals(_sourceToTimeline, value))
							return;
						_sourceToTimeline = value;
						OnPropertyChanged(nameof(sourceToTimeline));
					}
				}
				#endregion
			}
		}
	}
}
