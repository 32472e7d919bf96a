using Components.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// Represents a spotted LCD Display Class that will be used to display messages on the XDesk
    /// This Class is a very specializedcustom class that creates lcd display strings to match that
    /// specific xdesk.
    /// </summary>
    public class SpottedLCDDisplay {
        /// <summary>
        /// Total number of Lines in the LCD Display you are trying to reproduce
        /// </summary>
        public readonly int TotalLcdLines;
        /// <summary>
        /// Total characters per Line in the LCD Display you are trying to reproduce
        /// </summary>
        public readonly int TotalLCDCharactersPerLine;
        int _id;

        /// <summary>
        /// This buffer is reused by every LcdDisplay read, so a returned builder is overwritten by
        /// the next read.
        /// </summary>
        StringBuilder _sbReturn;
        /// <summary>
        /// The key is the 1-based line number. Each line holds a fixed-width builder plus its
        /// column blocks as inclusive (start, end) character ranges, despite the tuple's field
        /// names.
        /// </summary>
        Dictionary<int,(StringBuilder Line,List<(int BlockIndex,int WordIndex)> WordIndex)> _lcdBlockStrings;
        public StringBuilder LcdDisplay { 
            get {
                return ReturnFullLcdDisplay();
            } 
        }
        public int ID {
            get {
                return _id;
            }
        }

        object lockWordChange = new object();

        public SpottedLCDDisplay(int id, int totalLcdLines, int totalLCDCharactersPerLine) {
            this._id = id;
            this.TotalLcdLines = totalLcdLines;
            this.TotalLCDCharactersPerLine = totalLCDCharactersPerLine;
            _lcdBlockStrings = new Dictionary<int,(StringBuilder,List<(int,int)> WordIndex)>();
            foreach (int index in Enumerable.Range(1, totalLcdLines)) {
                // Capacity and max capacity both equal the line width, so appending past the width
                // throws instead of growing the line.
                var sb = new StringBuilder(totalLCDCharactersPerLine, totalLCDCharactersPerLine);
                sb.Append(new string(' ', totalLCDCharactersPerLine));
                _lcdBlockStrings.Add(index, (sb,new List<(int,int)> { }));
            }
            ClearAll();
            var capsize = totalLcdLines * totalLCDCharactersPerLine;
            // The max capacity is lines × width, so 4 lines of 20 give 80 characters, enough for
            // every line in key order.
            _sbReturn = new StringBuilder(capsize, capsize);
        }
        /// <summary>
        /// Sets the Word Block Index Sections for all of the Lines In the LCdDiAplay
        /// </summary>
        /// <param name="startEndBlocks"></param>
        internal void SetWordBlockIndexSectionsForAll(params (int startIndex,int endIndex)[] startEndBlocks) {
            // Blocks are appended, not replaced. Calling this twice doubles the block list and
            // shifts nothing already set.
            foreach (var lcds in _lcdBlockStrings) {
                if (_lcdBlockStrings.TryGetValue(lcds.Key, out (StringBuilder display, List<(int startIndex, int endIndex)> startEndBlocks) lcdsExists)) {
                    foreach (var startEnd in startEndBlocks) {
                        lcdsExists.startEndBlocks.Add((startEnd.startIndex, startEnd.endIndex));
                    }
                }
            }
        }
        /// <summary>
        /// Sets the Word Block Index sections for the specific Lcd line
        /// </summary>
        /// <param name="lcdLine"></param>
        /// <param name="startEndBlocks"></param>
        internal void SetWordBlockIndexSectionsPerLine(int lcdLine, params (int startIndex,int endIndex)[] startEndBlocks) {
            if (_lcdBlockStrings.TryGetValue(lcdLine, out (StringBuilder display, List<(int startIndex, int endIndex)> startEndBlocks) lcdOnLine)) {
                foreach (var startEnd in startEndBlocks) {
                    lcdOnLine.startEndBlocks.Add((startEnd.startIndex, startEnd.endIndex));
                }
            }
        }
        /// <summary>
        /// Sets the overall LCD Display to be shown
        /// </summary>
        /// <param name="FullDisplay"></param>
        internal void SetLcdDisplay(string FullDisplay) {
            var capsize = TotalLcdLines * TotalLCDCharactersPerLine;
            // The text is padded or cut to exactly lines × width, then sliced per line. With 2
            // lines of 16, "ABC" becomes 32 characters and fills line 1 as "ABC" plus 13 spaces,
            // with line 2 all spaces.
            var chunkedStrings = FullDisplay.FixedLengthWithPadding(capsize).Chunk(TotalLCDCharactersPerLine);
            foreach (var (Value, Index) in _lcdBlockStrings.Values.Select((x,i) => (x,i))) {
                // Enumeration order of dictionary values is relied on to match line 1, 2, and so
                // on, because lines are only ever added in that order.
                Value.Line.Length = 0;
                    Value.Line.Append(chunkedStrings.ElementAt(Index));
            }
        }
        /// <summary>
        /// Sets the LCD display per line specified only
        /// </summary>
        /// <param name="lcdLine"></param>
        /// <param name="FullDisplayPerLine"></param>
        internal void SetLcdDisplayPerLine(int lcdLine, string FullDisplayPerLine) {
            if (_lcdBlockStrings.TryGetValue(lcdLine, out (StringBuilder display, List<(int startIndex, int endIndex)> startEndBlocks) lcdOnLine)) {
                lcdOnLine.display.Length = 0;
                lcdOnLine.display.Append(FullDisplayPerLine.FixedLengthWithPadding(TotalLCDCharactersPerLine));
            }
        }
        /// <summary>
        /// Sets the word block based on its line and its index - highly recommended to set the indexes first!!!!!
        /// </summary>
        /// <param name="lcdLine"></param>
        /// <param name="blockIndex"></param>
        /// <param name="word"></param>
        internal void SetWordBlockByLineANDIndex(int lcdLine, int blockIndex, string word) {
            lock (lockWordChange) {
                if (_lcdBlockStrings.TryGetValue(lcdLine, out (StringBuilder lcdStr, List<(int startIndex, int endIndex)> startEndBlocks) lcdOnLine)) {
                    // A block is written only when it exists on this line and the line is still at
                    // full width. Anything else hits the debugger break and leaves the line
                    // unchanged.
                    if (blockIndex < lcdOnLine.startEndBlocks.Count && lcdOnLine.lcdStr.Length == TotalLCDCharactersPerLine) {
                        var chars = word.ToCharArray();
                        var startIndex = lcdOnLine.startEndBlocks[blockIndex].startIndex;
                        // End is inclusive, so a block (0, 9) spans 10 characters.
                        var totalCurrentBlockSpace = lcdOnLine.startEndBlocks[blockIndex].endIndex - startIndex + 1;
                        if (totalCurrentBlockSpace > 0 && lcdOnLine.lcdStr.Length == TotalLCDCharactersPerLine) {
                            lcdOnLine.lcdStr.Remove(startIndex, totalCurrentBlockSpace);
                            // The word is forced to exactly the block width, so the line length
                            // never changes. A longer word is cut to fit the block.
                            lcdOnLine.lcdStr.Insert(startIndex, word.FixedLengthWithPadding(totalCurrentBlockSpace));
                        } else {
                            AbstractFlex.DebuggerBreak();
                        }
                    } else {
                        AbstractFlex.DebuggerBreak();
                    }
                } else {
                    AbstractFlex.DebuggerBreak();
                }
            }
        }
        /// <summary>
        /// Set Word block values based on the Column improtance and not the line level
        /// </summary>
        /// <param name="blockIndex"></param>
        /// <param name="word"></param>
        internal void SetWordBlockByColumn(int blockIndex, string word, bool splitOnSpace = true, bool centering = true) {
            if(TotalLcdLines > 1 ) {
                // Block ranges are taken from the first line that has this block index. All lines
                // are assumed to share the same column layout.
                var blockIndexes = GetStartEndIndexBlock(blockIndex);

                var totalBlockSpaceAvailable = blockIndexes.endIndex - blockIndexes.startIndex + 1;

                // With splitting on spaces, each word goes to its own line. Otherwise the text is
                // cut into block-width chunks across all lines; with a width of 8 and 2 lines, 16
                // characters fill two chunks.
                var splitBlocks = splitOnSpace ? word.Split(' ').ToList() : word.FixedLengthWithPadding((TotalLcdLines) * totalBlockSpaceAvailable).SplitIntoChunks(totalBlockSpaceAvailable,false).ToList();

                // A single word is spread across lines by width instead, so a long name wraps
                // rather than being clipped on line 1.
                if (splitBlocks.Count == 1) {
                    splitBlocks = word.FixedLengthWithPadding((TotalLcdLines) * totalBlockSpaceAvailable).SplitIntoChunks(totalBlockSpaceAvailable,false).ToList();
                }
                while (splitBlocks.Count() < _lcdBlockStrings.Count) {
                    splitBlocks.Add(" ");
                }
                if (splitBlocks.Count() != _lcdBlockStrings.Count) {
                    // With more words than lines, the text falls back to one width-sized chunk
                    // per line.
                    splitBlocks = word.FixedLengthWithPadding(TotalLcdLines * totalBlockSpaceAvailable).SplitIntoChunks(totalBlockSpaceAvailable,false).ToList();
                    if (splitBlocks.Count != _lcdBlockStrings.Count) {
                        AbstractFlex.DebuggerBreak();
                    }
                }
                if (centering && splitBlocks.Count == 2) {
                    splitBlocks[0] = splitBlocks[0].Trim().PadCenter(totalBlockSpaceAvailable);
                    splitBlocks[1] = splitBlocks[1].Trim().PadCenter(totalBlockSpaceAvailable);
                }
                if (splitBlocks.Count() == _lcdBlockStrings.Count) {
                    foreach (var block in _lcdBlockStrings) {
                        // The chunk at position key−1 goes to line key, which assumes line keys
                        // run 1 through N.
                        SetWordBlockByLineANDIndex(block.Key, blockIndex, splitBlocks.ElementAt(block.Key - 1).FixedLengthWithPadding(totalBlockSpaceAvailable));
                    }
                }
            }
        }
        /// <summary>
        /// Set Word block values based on the Column improtance and not the line level
        /// </summary>
        /// <param name="blockIndex"></param>
        /// <param name="word"></param>
        internal void SetWordBlockByColumnAndLineNum(int line, int blockIndex, string word, bool splitOnSpace = true, bool centering = true) {
            if (TotalLcdLines > 1) {
                // The block width comes from the requested line, but the word is written onto a
                // pair of lines.
                var blockIndexes = GetStartEndIndexBlockByLine(line, blockIndex);

                var totalBlockSpaceAvailable = blockIndexes.endIndex - blockIndexes.startIndex + 1;

                var splitBlocks = splitOnSpace ? word.Split(' ').ToList() : word.FixedLengthWithPadding((TotalLcdLines) * totalBlockSpaceAvailable).SplitIntoChunks(totalBlockSpaceAvailable,false).ToList();

                if (splitBlocks.Count == 1) {
                    if (centering) {
                        splitBlocks = word.PadCenter(totalBlockSpaceAvailable).FixedLengthWithPadding((TotalLcdLines) * totalBlockSpaceAvailable).SplitIntoChunks(totalBlockSpaceAvailable,false).ToList();
                    } else {
                        splitBlocks = word.FixedLengthWithPadding((TotalLcdLines) * totalBlockSpaceAvailable).SplitIntoChunks(totalBlockSpaceAvailable,false).ToList();
                    }
                } else if (splitBlocks.Count() != 2) {
                    splitBlocks = word.FixedLengthWithPadding(2 * totalBlockSpaceAvailable).SplitIntoChunks(totalBlockSpaceAvailable,false).ToList();
                    if (splitBlocks.Count != 2) {
                        AbstractFlex.DebuggerBreak();
                    }
                }
                if (centering && splitBlocks.Count == 2) {
                    splitBlocks[0] = splitBlocks[0].Trim().PadCenter(totalBlockSpaceAvailable);
                    splitBlocks[1] = splitBlocks[1].Trim().PadCenter(totalBlockSpaceAvailable);
                }
                // Only line 1 (writing lines 1–2) and line 3 (writing lines 3–4) are handled.
                // These pairs assume a display of at least 4 lines for line 3.
                if (line == 1) {
                    SetWordBlockByLineANDIndex(1, blockIndex, splitBlocks.ElementAt(0).FixedLengthWithPadding(totalBlockSpaceAvailable));
                    SetWordBlockByLineANDIndex(2, blockIndex, splitBlocks.ElementAt(1).FixedLengthWithPadding(totalBlockSpaceAvailable));
                } else if (line == 3) {
                    SetWordBlockByLineANDIndex(3, blockIndex, splitBlocks.ElementAt(0).FixedLengthWithPadding(totalBlockSpaceAvailable));
                    SetWordBlockByLineANDIndex(4, blockIndex, splitBlocks.ElementAt(1).FixedLengthWithPadding(totalBlockSpaceAvailable));
                } else {
                    AbstractFlex.DebuggerBreak();
                }
            }
        }
        /// <summary>
        /// Clears the overall display to a raw state.
        /// </summary>
        internal void ClearAll() {
            foreach (var lcdBlockString in _lcdBlockStrings) {
                // Each line is reset to full-width spaces, because block writes require a line to
                // be exactly at full width.
                lcdBlockString.Value.Line.Length = 0;
                lcdBlockString.Value.Line.Append(new string(' ', TotalLCDCharactersPerLine));
            }
        }

        /// <summary>
        /// Clears the specific lcd display line
        /// </summary>
        /// <param name="lcdLine"></param>
        internal void ClearLcdPerLine(int lcdLine) {
            if (_lcdBlockStrings.TryGetValue(lcdLine, out (StringBuilder lcdStr, List<(int startIndex, int endIndex)> startEndBlocks) lcdOnLine)) {
                lcdOnLine.lcdStr.Length = 0;
                lcdOnLine.lcdStr.Append(new string(' ', TotalLCDCharactersPerLine));
            }
        }
        /// <summary>
        /// Returns the Full LCD Display
        /// </summary>
        /// <returns></returns>
        internal StringBuilder ReturnFullLcdDisplay() {
            _sbReturn.Length = 0;
            foreach (var lcdStr in _lcdBlockStrings) {
                // This guard stops the append once the buffer is full, though each line is already
                // exactly one width long.
                if (_sbReturn.Length != _sbReturn.MaxCapacity) {
                    _sbReturn.Append(lcdStr.Value.Line);
                }
            }
            return _sbReturn;
        }
        /// <summary>
        /// Returns the full string on a lcd line by the line number
        /// </summary>
        /// <param name="lineNum"></param>
        /// <returns></returns>
        internal string GetFullStringByLineNum(int lineNum) {
            if (_lcdBlockStrings.TryGetValue(lineNum, out (StringBuilder lcdStr, List<(int startIndex, int endIndex)> startEndBlocks) lcdOnLine)) {
                return lcdOnLine.lcdStr.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the Indexes that should be available for the block
        /// </summary>
        /// <returns></returns>
        (int startIndex, int endIndex) GetStartEndIndexBlock(int blockIndex) {
            foreach (var lcds in _lcdBlockStrings) {
                if (_lcdBlockStrings.TryGetValue(lcds.Key, out (StringBuilder display, List<(int startIndex, int endIndex)> startEndBlocks) lcdsExists)) {
                    if (blockIndex < lcdsExists.startEndBlocks.Count) {
                        var returnVals = lcdsExists.startEndBlocks[blockIndex];
                        return returnVals;
                    }
                }
            }
            // When no line has this block, (0, 0) comes back, which callers treat as a
            // one-character block at column 0.
            return default((int startIndex, int endIndex));
        }
        /// <summary>
        /// Gets the Indexes that should be available for the block
        /// </summary>
        /// <returns></returns>
        (int startIndex, int endIndex) GetStartEndIndexBlockByLine(int line, int blockIndex) {
            foreach (var lcds in _lcdBlockStrings) {
                if (_lcdBlockStrings.TryGetValue(lcds.Key, out (StringBuilder display, List<(int startIndex, int endIndex)> startEndBlocks) lcdsExists)) {
                    if(lcds.Key == line) {
                        if (blockIndex < lcdsExists.startEndBlocks.Count) {
                            var returnVals = lcdsExists.startEndBlocks[blockIndex];
                            return returnVals;
                        }
                    }
                }
            }
            return default((int startIndex, int endIndex));
        }
    }
}
