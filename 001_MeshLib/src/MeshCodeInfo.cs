/*
 * Parses a mesh code into row (Y) and column (X) indices per level, rebuilds code strings from
 * them and steps to the neighbouring finest-level cell. The string constructor fills levels as far
 * as the length allows. Each neighbour method changes one axis of a copy at the finest level and
 * carries or borrows through the coarser levels. The edge tests tell a caller when such a step
 * leaves the current coarser cell.
 */
namespace MeshLib {
    public class MeshCodeInfo {
        public int Y1 { get; set; }
        public int X1 { get; set; }

        public int Y2 { get; set; }
        public int X2 { get; set; }

        public int Y3 { get; set; }
        public int X3 { get; set; }

        public int Y4 { get; set; }
        public int X4 { get; set; }

        /// <summary>
        /// SplitSign is the code digit at index 8; SplitCount is derived from it by GetSplitCount
        /// and stays 0 for codes shorter than 9 characters.
        /// </summary>
        public int SplitSign { get; set; }
        public int SplitCount { get; set; }

        public const int SplitCount2 = 8;
        public const int SplitCount3 = 10;

        private const int LastIndex1 = 99;
        /// <summary>
        /// Highest Y2/X2 and Y3/X3 index; the neighbour methods wrap past these and carry into the
        /// next coarser level.
        /// </summary>
        private const int LastIndex2 = 7;
        private const int LastIndex3 = 9;

        /// <summary>
        /// Digits per axis in the finest part: 2 up to a split count of 100, 3 above it.
        /// </summary>
        public int Length4 {
            get
            {
                if (this.SplitCount <= 100) {
                    return 2;
                }
                else {
                    return 3;
                }
            }
        }

        /// <summary>
        /// Reads fixed positions: 0-1 Y1, 2-3 X1, 4 Y2, 5 X2, 6 Y3, 7 X3, 8 the split sign, then
        /// Length4 digits each for Y4 and X4. For example, "1234567810509" gives 12, 34, 5, 6, 7,
        /// 8, sign 1 (SplitCount 10), Y4 5 and X4 9. Fields the length does not reach stay 0; 9 or
        /// more characters other than 13 or 15 make GetSplitCount throw FormatException.
        /// </summary>
        public MeshCodeInfo(string meshcode) {
            var length = meshcode.Length;
            if (4 <= length) {
                this.Y1 = int.Parse(meshcode.Substring(0, 2));
                this.X1 = int.Parse(meshcode.Substring(2, 2));
                if (6 <= length) {
                    this.Y2 = int.Parse(meshcode.Substring(4, 1));
                    this.X2 = int.Parse(meshcode.Substring(5, 1));
                    if (8 <= length) {
                        this.Y3 = int.Parse(meshcode.Substring(6, 1));
                        this.X3 = int.Parse(meshcode.Substring(7, 1));
                        if (9 <= length) {
                            this.SplitSign = int.Parse(meshcode.Substring(8, 1));
                            this.SplitCount = MeshUtility.GetSplitCount(meshcode);
                            var meshLength = this.Length4;
                            this.Y4 = int.Parse(meshcode.Substring(9, meshLength));
                            this.X4 = int.Parse(meshcode.Substring(9 + meshLength, meshLength));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the number's decimal text, which has no leading zeros, so only codes whose first
        /// digit is not zero give the same fields as their string form.
        /// </summary>
        public MeshCodeInfo(long number)
            : this(number.ToString()) { }

        public MeshCodeInfo(MeshCodeInfo info) {
            this.Y1 = info.Y1;
            this.X1 = info.X1;
            this.Y2 = info.Y2;
            this.X2 = info.X2;
            this.Y3 = info.Y3;
            this.X3 = info.X3;
            this.Y4 = info.Y4;
            this.X4 = info.X4;
            this.SplitSign = info.SplitSign;
            this.SplitCount = info.SplitCount;
        }

        /// <summary>
        /// Returns the code cut to the requested level; any value other than First, Second or Third
        /// yields the full code.
        /// </summary>
        public string GetMeshCode(MeshcodeDimension dimension) {
            switch (dimension) {
                case MeshcodeDimension.First:
                    return this.GetMeshcode1();
                case MeshcodeDimension.Second:
                    return this.GetMeshcode2();
                case MeshcodeDimension.Third:
                    return this.GetMeshcode3();
                default:
                    return this.GetMeshcode4();
            }
        }

        public string GetMeshcode1() {
            return string.Format("{0:D2}{1:D2}", this.Y1, this.X1);
        }

        public string GetMeshcode2() {
            var mesh1code = this.GetMeshcode1();
            return string.Format("{0}{1}{2}", mesh1code, this.Y2, this.X2);
        }

        public string GetMeshcode3() {
            var mesh2code = this.GetMeshcode2();
            return string.Format("{0}{1}{2}", mesh2code, this.Y3, this.X3);
        }

        /// <summary>
        /// The custom format "00" or "000" pads Y4 and X4 to Length4 digits, e.g. Y4 5 becomes
        /// "05", so a parsed 13- or 15-character code is reproduced.
        /// </summary>
        public string GetMeshcode4() {
            var mesh3code = this.GetMeshcode3();
            var format = string.Empty.PadLeft(this.Length4, '0');
            var y4 = this.Y4.ToString(format);
            var x4 = this.X4.ToString(format);
            return string.Format("{0}{1}{2}{3}", mesh3code, this.SplitSign, y4, x4);
        }

        public int GetLastIndex4() {
            return this.SplitCount - 1;
        }

        /// <summary>
        /// True when Y4 is the top finest row; for Second, Y3 must also be 9, so the cell touches
        /// the top of its second-level cell, while other dimensions check only Y4.
        /// </summary>
        public bool IsTopEdge(MeshcodeDimension dimension) {
            if (this.Y4 != this.GetLastIndex4()) return false;
            if (dimension == MeshcodeDimension.Second && this.Y3 != 9) return false;
            return true;
        }

        public bool IsBottomEdge(MeshcodeDimension dimension) {
            if (this.Y4 != 0) return false;
            if (dimension == MeshcodeDimension.Second && this.Y3 != 0) return false;
            return true;
        }

        public bool IsRightEdge(MeshcodeDimension dimension) {
            if (this.X4 != this.GetLastIndex4()) return false;
            if (dimension == MeshcodeDimension.Second && this.X3 != 9) return false;
            return true;
        }

        public bool IsLeftEdge(MeshcodeDimension dimension) {
            if (this.X4 != 0) return false;
            if (dimension == MeshcodeDimension.Second && this.X3 != 0) return false;
            return true;
        }

        /// <summary>
        /// Steps one row up with carry: Y4 past its last index resets to 0 and bumps Y3, Y3 past 9
        /// bumps Y2, Y2 past 7 bumps Y1. With SplitCount 10, Y4 9, Y3 9, Y2 7 the result is 0, 0, 0
        /// and Y1 + 1.
        /// </summary>
        public MeshCodeInfo GetUpperMeshcodeInfo() {
            var m = new MeshCodeInfo(this);
            ++m.Y4;
            if (m.Y4 > m.GetLastIndex4()) {
                m.Y4 = 0;
                ++m.Y3;
                if (m.Y3 > LastIndex3) {
                    m.Y3 = 0;
                    ++m.Y2;
                    if (m.Y2 > LastIndex2) {
                        m.Y2 = 0;
                        ++m.Y1;
                    }
                }
            }
            return m;
        }

        /// <summary>
        /// Inverse of the upward step: a negative index wraps to that level's last index and
        /// borrows from the next coarser level; Y1 is never wrapped.
        /// </summary>
        public MeshCodeInfo GetLowerMeshcodeInfo() {
            var m = new MeshCodeInfo(this);
            --m.Y4;
            if (m.Y4 < 0) {
                m.Y4 = m.GetLastIndex4();
                --m.Y3;
                if (m.Y3 < 0) {
                    m.Y3 = LastIndex3;
                    --m.Y2;
                    if (m.Y2 < 0) {
                        m.Y2 = LastIndex2;
                        --m.Y1;
                    }
                }
            }
            return m;
        }

        public MeshCodeInfo GetRighterMeshcodeInfo() {
            var m = new MeshCodeInfo(this);
            ++m.X4;
            if (m.X4 > m.GetLastIndex4()) {
                m.X4 = 0;
                ++m.X3;
                if (m.X3 > LastIndex3) {
                    m.X3 = 0;
                    ++m.X2;
                    if (m.X2 > LastIndex2) {
                        m.X2 = 0;
                        ++m.X1;
                    }
                }
            }
            return m;
        }

        public MeshCodeInfo GetLefterMeshcodeInfo() {
            var m = new MeshCodeInfo(this);
            --m.X4;
            if (m.X4 < 0) {
                m.X4 = m.GetLastIndex4();
                --m.X3;
                if (m.X3 < 0) {
                    m.X3 = LastIndex3;
                    --m.X2;
                    if (m.X2 < 0) {
                        m.X2 = LastIndex2;
                        --m.X1;
                    }
                }
            }
            return m;
        }
    }
}
