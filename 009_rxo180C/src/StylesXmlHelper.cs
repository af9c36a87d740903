/*
 * Builds the font, fill, border, cell-format and number-format parts of a workbook styles XML.
 * Each collection keeps its entries in insertion order, and an entry's position is the index
 * AddOrGetIndex returns, so a CellCoreStyle can refer to a font, fill or border by that position.
 * AddOrGetIndex reuses an existing entry when IsSame matches, while Add always appends. ToXml
 * writes one element per entry in the same order, so an index handed out earlier still names the
 * same element. NumberFormatCollection works with string ids instead of positions and hands out
 * new ids from CfG.j, which is shared across all of its instances.
 */
using System;
using System.Collections.Generic;

namespace rxo180C
{
    /// <summary>
    /// 输出格式化对象
    /// </summary>
    internal sealed class FontStyleCollection
    {
        /// <summary>
        /// Insertion order matters: position k here is the font index handed to callers and the
        /// k-th font element written by ToXml.
        /// </summary>
        private OCM fonts;
        /// <summary>
        /// 构造系统对象
        /// </summary>
        public FontStyleCollection()
        {
            fonts = new OCM();
        }

        /// <summary>
        /// 添加对象
        /// </summary>
        /// <param name="font"></param>
        public void Add(CellFont font)
        {
            // An empty underline is stored as "none", so IsSame and ToXml see one spelling for a
            // font with no underline. The caller's CellFont object is modified.
            if (font.Underline.Length == 0)
            {
                font.Underline = "none";
            }

            // Appends without looking for an equal font, so the same font can be stored more than
            // once through this path.
            fonts.Add(font);
        }

        /// <summary>
        /// 添加对象,如果已经有相同的格式化对象,那么就直接返回对应的StyleID
        /// </summary>
        /// <returns></returns>
        public int AddOrGetIndex(CellFont font)
        {
            // The same normalisation runs before the search, so a new font with Underline ""
            // matches a stored one that already holds "none".
            if (font.Underline.Length == 0)
            {
                font.Underline = "none";
            }

            // Linear search that returns the first equal font. For example, with three stored
            // fonts where the second matches, the result is 1 and nothing is added.
            for (int k = 0; k < fonts.h(); k++)
            {
                if (((CellFont)fonts.m(k)).IsSame(font))
                {
                    return k;
                }
            }
            //未找样式,把样式添加到样式列表里
            fonts.Add(font);
            // After the append the new font is last, so with three fonts already stored this
            // returns 3.
            return fonts.h() - 1;
        }

        /// <summary>
        /// 得到对象
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public object Get(int index)
        {
            // Returns the entry as object; callers cast it to CellFont. The index is passed to the
            // list unchecked.
            return fonts.m(index);
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            fonts.Clear();
        }

        /**
	    * Get the count of CellFont objects.
	    * 得到CellFont对象的个数
	    * @return
	    */
        public int Count()
        {
            int k = fonts.h();
            return k;
        }

        /// <summary>
        /// 得到输出的样式
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            OJa buffer = new OJa();
            // One font element per stored font, in list order, so the k-th element matches index k
            // from AddOrGetIndex.
            for (int k = 0; k < fonts.h(); k++)
            {
                CellFont font = (CellFont)fonts.m(k);
                buffer.kO("<font>");

                //个体部分
                string vertAlign = "";
                // An empty VertAlign means no vertAlign element is written.
                if (!font.VertAlign.Equals(""))
                    vertAlign = CMJ.m("<vertAlign val=\"{0}\" />", font.VertAlign);

                string strike = "";
                // Only the exact string "1" turns strike, bold or italic on; any other value, such
                // as "true", writes nothing.
                if (font.Strike.Equals("1"))
                    strike = "<strike />";
                string bold = "";
                if (font.Bold.Equals("1"))
                    bold = "<b />";
                string italic = "";
                if (font.Italic.Equals("1"))
                    italic = "<i />";
                //下划线
                if (!font.Underline.Equals("none"))
                    buffer.kO("<u val=\"" + font.Underline + "\" />");
                // The u element, when present, has already been written by this point. So the
                // output order is u, vertAlign, strike, b, i, then sz and name.
                buffer.kO(vertAlign + strike + bold + italic);

                // Size and name are always written, even when they still hold their defaults.
                buffer.kO(CMJ.a("<sz val=\"{0}\" /> <name val=\"{1}\" />",
                    font.Size, font.Name));

                // The default colour string means no colour was set, so the color element is left
                // out. It must stay identical to the CellFont.Color initialiser.
                if (!font.Color.Equals("auto=;indexed=;rgb=;tint=;theme="))
                {
                    buffer.kO(CMJ.L("color", font.Color));
                }

                // ExtraXml is copied into the font element as it stands; it is empty by default,
                // so nothing extra is written.
                buffer.kO(font.ExtraXml);

                buffer.kO("</font>");
            }

            string s = buffer.V();
            return s;
        }

    }

    /// <summary>
    /// 每个字体的属性
    /// </summary>
    internal sealed class CellFont
    {
        /// <summary>
        /// Size is kept as a string; the expression gives "11".
        /// </summary>
        public string Size = (11 + "");


        public string Name = "Calibri";

        public string Italic = "0";

        public string Bold = "0";

        public string Strike = "0";

        public string VertAlign = "";

        /// <summary>
        /// Two fonts are equal only when all nine string fields match exactly, with case counting.
        /// A null other is never equal.
        /// </summary>
        public bool IsSame(CellFont other)
        {
            bool same;
            if (other == null)
            {
                same = false;
            }
            else
            {
                same = Size.Equals(other.Size) && Name.Equals(other.Name) && Italic.Equals(other.Italic) && Bold.Equals(other.Bold) && Strike.Equals(other.Strike) && VertAlign.Equals(other.VertAlign) && Color.Equals(other.Color) && Underline.Equals(other.Underline) && ExtraXml.Equals(other.ExtraXml);
            }
            return same;
        }

        /// <summary>
        /// The same string is tested in ToXml to decide whether a color element is written, so the
        /// two must stay in step.
        /// </summary>
        public string Color = "auto=;indexed=;rgb=;tint=;theme=";

        public string Underline = "";

        public string ExtraXml = "";

    }

    /// <summary>
    /// 输出格式化的对象
    /// </summary>
    internal sealed class FillStyleCollection
    {
        /// <summary>
        /// Position k here is the fill index handed to callers and the k-th fill element in ToXml.
        /// </summary>
        private OCM fills;
        /// <summary>
        /// 构造系统对象
        /// </summary>
        public FillStyleCollection()
        {
            fills = new OCM();
        }

        /// <summary>
        /// 将所有的不同的模式添加到List中
        /// </summary>
        /// <param name="fill"></param>
        public void Add(CellFill fill)
        {
            // Appends even when an equal fill is already stored.
            fills.Add(fill);
        }

        /// <summary>
        /// 添加对象,如果已经有相同的格式化对象,那么就直接返回对应的StyleID
        /// 
        /// </summary>
        /// <param name="fill"></param>
        /// <returns></returns>
        public int AddOrGetIndex(CellFill fill)
        {
            // Returns the index of the first stored fill equal to the argument; only when none
            // matches is the argument appended.
            for (int k = 0; k < fills.h(); k++)
            {
                if (((CellFill)fills.m(k)).IsSame(fill))
                {
                    return k;
                }
            }
            //未找到样式
            fills.Add(fill);
            // The appended fill is last, so its index is the new count minus one.
            return fills.h() - 1;
        }

        /// <summary>
        /// 通过索引取得元素
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public object Get(int index)
        {
            return fills.m(index);
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            fills.Clear();
        }

        /**
* Get the count of CellFill objects.
* 得到CellFill对象的个数
*
* @return
*/
        public int Count()
        {
            int k = fills.h();
            return k;
        }

        /// <summary>
        /// 得到输出的样式
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            OJa buffer = new OJa();
            for (int k = 0; k < fills.h(); k++)
            {
                CellFill fill = (CellFill)fills.m(k);
                buffer.kO("<fill>");

                // A patternFill element with both colour children is written for every fill, even
                // when PatternType is still "none".
                buffer.kO(CMJ.m(" <patternFill patternType=\"{0}\">", fill.PatternType));
                buffer.kO(CMJ.L("fgColor", fill.ForegroundColor));
                buffer.kO(CMJ.L("bgColor", fill.BackgroundColor));
                buffer.kO("</patternFill>");

                // ExtraXml goes after patternFill, inside the same fill element.
                buffer.kO(fill.ExtraXml);

                buffer.kO("</fill>");
            }

            string s = buffer.V();
            return s;
        }
    }

    /// <summary>
    /// 每个单元格的填充色样式
    /// </summary>
    internal sealed class CellFill
    {
        /// <summary>
        /// Compares the pattern, both colours and ExtraXml by exact string equality; a null other
        /// is never equal.
        /// </summary>
        public bool IsSame(CellFill other)
        {
            bool same;
            if (other == null)
            {
                same = false;
            }
            else
            {
                same = ForegroundColor.Equals(other.ForegroundColor) && BackgroundColor.Equals(other.BackgroundColor) && PatternType.Equals(other.PatternType) && ExtraXml.Equals(other.ExtraXml);
            }
            return same;
        }

        /// <summary>
        /// Default pattern of a fill that has not been set.
        /// </summary>
        public string PatternType = "none";

        public string ForegroundColor = "auto=;indexed=;rgb=;tint=;theme=";

        public string BackgroundColor = "auto=;indexed=;rgb=;tint=;theme=";

        public string ExtraXml = "";

    }

    /// <summary>
    ///  输出边框格式化的对象
    /// </summary>
    internal sealed class BorderStyleCollection
    {
        /// <summary>
        /// Position k here is the border index handed to callers and the k-th border element in
        /// ToXml.
        /// </summary>
        private OCM borders;
        /// <summary>
        /// 构造系统对象
        /// </summary>
        public BorderStyleCollection()
        {
            borders = new OCM();
        }

        /// <summary>
        /// Builds one side element whose tag is the side name. For example, side "left" with style
        /// "thin" gives an opening tag left with style "thin", then what CMJ.L returns for the
        /// colour, then the closing left tag.
        /// </summary>
        private string BuildSide(string side, string style, string color)
        {
            OJa buffer = new OJa();
            buffer.kO(CMJ.a("<{0} style=\"{1}\">", side, style));

            buffer.kO(CMJ.L("color", color));

            buffer.kO("</" + side + ">");
            string x = buffer.V();
            return x;
        }

        /// <summary>
        /// 将所有的单元格边框添加到List中
        /// </summary>
        /// <param name="border"></param>
        public void Add(CellBorder border)
        {
            // Appends even when an equal border is already stored.
            borders.Add(border);
        }

        /// <summary>
        /// 添加对象,如果已经有相同的格式化对象,那么就直接返回对应的StyleID
        /// </summary>
        /// <param name="border"></param>
        /// <returns></returns>
        public int AddOrGetIndex(CellBorder border)
        {
            // Returns the index of the first equal border, or appends the argument and returns the
            // last index.
            for (int k = 0; k < borders.h(); k++)
            {
                if (((CellBorder)borders.m(k)).IsSame(border))
                {
                    return k;
                }
            }
            //未找到样式,则加入list
            borders.Add(border);
            return borders.h() - 1;
        }

        /// <summary>
        /// 得到指定索引的对象
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public object Get(int index)
        {
            return borders.m(index);
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            borders.Clear();
        }

        /**
* Get the count of CellBourder objects.
* 得到CellBourder对象的个数
*
* @return
*/
        public int Count()
        {
            int c = borders.h();
            return c;
        }

        /// <summary>
        /// 得到输出的样式
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            OJa buffer = new OJa();
            // One border element per stored border, in list order.
            for (int k = 0; k < borders.h(); k++)
            {
                CellBorder border = (CellBorder)borders.m(k);

                buffer.kO("<border");

                // Each of the three flags becomes an attribute only when true; false values write
                // nothing.
                if (border.DiagonalDown)
                {
                    buffer.kO(" diagonalDown=\"1\"");
                }

                if (border.DiagonalUp)
                {
                    buffer.kO(" diagonalUp=\"1\"");
                }

                if (border.Outline)
                {
                    buffer.kO(" outline=\"1\"");
                }

                buffer.kO(">");

                // The sides are always written in the order left, right, top, bottom, even when
                // their style is "none".
                buffer.kO(this.BuildSide("left", border.Left.Style, border.Left.Color));
                buffer.kO(this.BuildSide("right", border.Right.Style, border.Right.Color));
                buffer.kO(this.BuildSide("top", border.Top.Style, border.Top.Color));
                buffer.kO(this.BuildSide("bottom", border.Bottom.Style, border.Bottom.Color));
                // Diagonal is raw markup placed after the bottom side; the default empty string
                // writes nothing.
                buffer.kO(border.Diagonal);

                buffer.kO("</border>");
            }

            string s = buffer.V();
            return s;
        }
    }

    /// <summary>
    /// 每个单元格的边框样式
    /// </summary>
    internal sealed class CellBorder
    {
        /**
* The CellBourderModeItem of left .
*/
        public CellBorderItem Left = null;
        /**
* The CellBourderModeItem of right .
*/
        public CellBorderItem Right = null;
        /**
* The CellBourderModeItem of top .
*/
        public CellBorderItem Top = null;
        /*
         * The CellBourderModeItem of bottom .
         */
        public CellBorderItem Bottom = null;
        /// <summary>
        /// 对角线边框模式对象
        /// </summary>
        public string Diagonal = "";
        /// <summary>
        /// 对角线正向
        /// </summary>
        public bool DiagonalUp = false;
        /// <summary>
        /// 是否为外边框线条
        /// </summary>
        public bool Outline = false;

        /// <summary>
        /// All four sides are created here so that IsSame and ToXml can read their Style and Color
        /// directly.
        /// </summary>
        public CellBorder()
        {
            Left = new CellBorderItem();
            Right = new CellBorderItem();
            Top = new CellBorderItem();
            Bottom = new CellBorderItem();
        }


        /**
         * if the CellBorder object is equal to others ,return true 
         *
         * @param other
         * @return
         */
        public bool IsSame(CellBorder other)
        {
            bool same;
            if (other == null)
            {
                same = false;
            }
            else
            {
                // Compares the four sides with CellBorderItem.IsSame, the Diagonal markup and the
                // three flags; every part must match.
                same = Left.IsSame(other.Left) && Right.IsSame(other.Right) && Top.IsSame(other.Top) && Bottom.IsSame(other.Bottom) && Diagonal.Equals(other.Diagonal) && DiagonalUp == other.DiagonalUp && DiagonalDown == other.DiagonalDown && Outline == other.Outline;
            }
            return same;
        }

        /// <summary>
        /// 对角线反向
        /// </summary>
        public bool DiagonalDown = false;
    }

    /// <summary>
    /// 边框对象
    /// </summary>
    internal sealed class CellBorderItem
    {
        /// <summary>
        /// 边框样式
        /// </summary>
        public string Style = "none";
        /// <summary>
        /// 边框颜色
        /// </summary>
        public string Color = "auto=;indexed=;rgb=;tint=;theme=";

        /// <summary>
        /// Two sides are equal when both style and colour strings match exactly; a null other is
        /// never equal.
        /// </summary>
        public bool IsSame(CellBorderItem other)
        {
            bool same;
            if (other == null)
            {
                same = false;
            }
            else
            {
                same = Style.Equals(other.Style) && Color.Equals(other.Color);
            }
            return same;
        }

    }

    /// <summary>
    ///  输出单元格核心部分对象
    /// </summary>
    internal sealed class CellCoreStyleCollection
    {
        /// <summary>
        /// The list is public, so callers can reach the entries directly as well as through the
        /// methods below.
        /// </summary>
        public OCM Items;
        /// <summary>
        /// 构造系统对象
        /// </summary>
        public CellCoreStyleCollection()
        {
            Items = new OCM();
        }

        /// <summary>
        /// 将所有的不同的模式添加到List中
        /// </summary>
        /// <param name="style"></param>
        public void Add(CellCoreStyle style)
        {
            Items.Add(style);
        }

        /// <summary>
        /// 添加对象,如果已经有相同的格式化对象,那么就直接返回对应的StyleID
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public int AddOrGetIndex(CellCoreStyle style)
        {
            // Returns the first stored style equal to the argument under CellCoreStyle.IsSame;
            // otherwise appends it and returns the last index.
            for (int k = 0; k < Items.h(); k++)
            {
                if (((CellCoreStyle)Items.m(k)).IsSame(style))
                {
                    return k;
                }
            }
            Items.Add(style);
            return Items.h() - 1;
        }

        /// <summary>
        /// 取得CellCoreStyle
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public object Get(int index)
        {
            return Items.m(index);
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            Items.Clear();
        }

        /**
* Get the count of CellCoreStyle objects.
* 得到CellCoreStyle对象的个数
*
* @return
*/
        public int Count()
        {
            int c = Items.h();
            return c;
        }

        /// <summary>
        /// 得到输出的样式
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            OJa buffer = new OJa();
            for (int k = 0; k < Items.h(); k++)
            {
                CellCoreStyle style = (CellCoreStyle)Items.m(k);
                // Each style writes its own xf element into the shared buffer, in list order, so
                // position k matches index k.
                style.WriteTo(buffer);
            }

            string s = buffer.V();
            return s;
        }
    }

    /// <summary>
    /// 每个单元格的核心部分(排列、颜色、字体、边框)样式
    /// </summary>
    internal sealed class CellCoreStyle
    {
        /// <summary>
        /// 数字格式化样式ID
        /// </summary>
        public string NumFmtId = "";
        /// <summary>
        /// 字体样式ID
        /// </summary>
        public string FontId = "";
        /// <summary>
        /// 颜色样式ID
        /// </summary>
        public string FillId = "";
        /// <summary>
        /// 边框样式ID 
        /// </summary>
        public string BorderId = "";
        /// <summary>
        /// <style:xf>的xfId属性
        /// </summary>
        public string XfId = "";
        /// <summary>
        /// 保留标志
        /// </summary>
        public bool ReservedFlag1 = false;
        /// <summary>
        /// 保留标志
        /// </summary>
        public bool ReservedFlag2 = false;
        /// <summary>
        /// 应用数字格式化方法
        /// </summary>
        public bool ApplyNumberFormat = false;
        /// <summary>
        /// 应用字体格式化方法
        /// </summary>
        public bool ApplyFont = false;
        /// <summary>
        /// 应用颜色格式化方法
        /// </summary>
        public bool ApplyFill = false;
        /// <summary>
        /// 应用边框格式化方法
        /// </summary>
        public bool ApplyBorder = false;
        /// <summary>
        /// 应用对齐方式(alignment)
        /// </summary>
        public bool ApplyAlignment = false;

        /// <summary>
        /// 保留标志
        /// </summary>
        public bool ReservedFlag3 = false;
        /// <summary>
        /// (alignment) 自动换行
        /// </summary>
        public bool WrapText = false;
        /// <summary>
        /// (alignment) 两端对齐最后一行
        /// </summary>
        public bool JustifyLastLine = false;
        /// <summary>
        /// (alignment) 标识单元格文本过大时是否缩小字体去满足单元格宽度。
        /// </summary>
        public bool ShrinkToFit = false;
        /// <summary>
        /// (alignment) 文本旋转角度
        /// </summary>
        public string TextRotation = "";
        /// <summary>
        /// 单元格内文本的水平对齐方式   (alignment)
        /// </summary>
        public string Horizontal = "";
        /// <summary>
        /// 单元格内文本的垂直对齐方式   (alignment)
        /// </summary>
        public string Vertical = "";
        /// <summary>
        /// (alignment) 缩进
        /// </summary>
        public string Indent = "";
        /// <summary>
        /// (alignment) 相对缩进
        /// </summary>
        public string RelativeIndent = "";
        /// <summary>
        /// (alignment) 阅读顺序
        /// </summary>
        public string ReadingOrder = "";
        /// <summary>
        /// 对齐方式之后附加输出的内容
        /// </summary>
        public string ExtraXml = "";
        /// <summary>
        /// 最后附加输出的内容
        /// </summary>
        public string TrailingXml = "";

        /// <summary>
        /// The four ids start as "0", so a new style points at the first font, fill and border and
        /// at number format id 0.
        /// </summary>
        public CellCoreStyle()
        {
            NumFmtId = "0";
            FillId = "0";
            FontId = "0";
            BorderId = "0";
        }


        /**
         * if the CellCoreStyle object is equal to others ,return true
         *
         * @param other
         * @return
         */
        public bool IsSame(CellCoreStyle other)
        {
            bool same;
            if (other == null)
            {
                same = false;
            }
            else
            {
                // XfId, the five Apply flags and the reserved flags are left out of this
                // comparison. So two styles that differ only in those count as the same, and
                // AddOrGetIndex returns the one stored first.
                same = NumFmtId.Equals(other.NumFmtId) && FontId.Equals(other.FontId) 
                    && FillId.Equals(other.FillId) && BorderId.Equals(other.BorderId) 
                    && TextRotation.Equals(other.TextRotation) && WrapText == other.WrapText 
                    && JustifyLastLine == other.JustifyLastLine && ShrinkToFit == other.ShrinkToFit 
                    && Indent.Equals(other.Indent) && RelativeIndent.Equals(other.RelativeIndent) 
                    && ReadingOrder.Equals(other.ReadingOrder) && ExtraXml.Equals(other.ExtraXml) 
                    && TrailingXml.Equals(other.TrailingXml) && Horizontal.Equals(other.Horizontal) 
                    && Vertical.Equals(other.Vertical);
            }
            return same;
        }

        /**
	     * Write CellCoreStyle instance Object's StyleString 
	     * 输出单元格元素
	     *
	     */
        public void WriteTo(OJa buffer)
        {
            // Each Apply flag becomes an attribute only when true.
            buffer.kO("<xf");
            if (ApplyNumberFormat)
            {
                buffer.kO(" applyNumberFormat=\"1\"");
            }
            if (ApplyFont)
            {
                buffer.kO(" applyFont=\"1\"");
            }
            if (ApplyFill)
            {
                buffer.kO(" applyFill=\"1\"");
            }
            if (ApplyBorder)
            {
                buffer.kO(" applyBorder=\"1\"");
            }
            if (ApplyAlignment)
            {
                buffer.kO(" applyAlignment=\"1\"");
            }

            // The four ids are always written, even when they are "0".
            buffer.kO(CMJ.Y(" fontId=\"{0}\" fillId=\"{1}\" borderId=\"{2}\" numFmtId=\"{3}\"",
                FontId, FillId, BorderId, NumFmtId));

            // xfId is written only when it was set.
            if (!XfId.Equals(""))
                buffer.kO(" xfId=\"" + XfId + "\"");
            buffer.kO(">");

            // The alignment element is written only when ApplyAlignment is true, so alignment
            // fields set with it false are dropped from the output. Inside it, each string
            // attribute is written only when non-empty, and each boolean only when true.
            if (ApplyAlignment)
            {
                buffer.kO("<alignment ");
                if (!Horizontal.Equals(""))
                    buffer.kO(" horizontal=\"" + Horizontal + "\"");
                if (!Vertical.Equals(""))
                    buffer.kO(" vertical=\"" + Vertical + "\"");
                if (!TextRotation.Equals(""))
                    buffer.kO(" textRotation=\"" + TextRotation + "\"");
                if (WrapText)
                    buffer.kO(" wrapText=\"1\"");
                if (!Indent.Equals(""))
                    buffer.kO(" indent=\"" + Indent + "\"");
                if (!RelativeIndent.Equals(""))
                    buffer.kO(" relativeIndent=\"" + RelativeIndent + "\"");
                if (JustifyLastLine)
                    buffer.kO(" justifyLastLine=\"1\"");
                if (ShrinkToFit)
                    buffer.kO(" shrinkToFit=\"1\"");
                if (!ReadingOrder.Equals(""))
                    buffer.kO(" readingOrder=\"" + ReadingOrder + "\"");
                buffer.kO("/>");
            }

            // Both raw strings go after the alignment element, ExtraXml first, and both are empty
            // by default.
            buffer.kO(ExtraXml);
            buffer.kO(TrailingXml);
            buffer.kO("</xf>");

        }

    }

    /// <summary>
    /// 数字格式对象的容器
    /// </summary>
    internal sealed class NumberFormatCollection
    {
        /// <summary>
        /// List 容器
        /// </summary>
        private OCM formats;
        /// <summary>
        /// 构造函数
        /// </summary>
        public NumberFormatCollection()
        {
            // Holds the number formats added by callers, in insertion order; ToXml writes them in
            // that order.
            formats = new OCM();
        }

        /// <summary>
        /// 添加数字格式
        /// 支持用户自定义添加
        /// </summary>
        /// <param name="format"></param>
        public void Add(CustomNumberFormat format)
        {
            //如果没有指定格式代码,那么通过格式ID取得内置的格式代码
            string builtIn;
            // With no format code given, the code is filled in from CfG.i for this id when that
            // returns non-null; otherwise it stays empty.
            if (format.FormatCode.Length == 0)
            {
                builtIn = CfG.i(format.Id);
                if (builtIn != null)
                {
                    format.FormatCode = builtIn;
                }
            }
            // A non-empty id must be a decimal integer, since int.Parse throws on anything else.
            if (!format.Id.Equals(""))
            {
                int id = int.Parse(format.Id);
                // Keeps CfG.j above every explicit id added here, so ids handed out later by
                // GetOrAddId do not repeat them. For example, with CfG.j at 5, adding id "7"
                // raises it to 8, while adding id "3" leaves it at 5.
                if (id >= CfG.j)
                {
                    CfG.j = id + 1;
                }
            }
            // Appended without a duplicate check, whether or not a code was found.
            formats.Add(format);
        }

        /// <summary>
        /// 将所有的不同的数字格式化模式添加到List中 //并找出唯一的StyleID
        /// </summary>
        /// <param name="format"></param>
        public string GetOrAddId(CustomNumberFormat format)
        {
            //如果是为空或者为自动类型则不处理 ,也不占用样式编号
            if ((format.FormatCode.Equals("")) || (format.FormatCode.Equals("0")))
            {
                // An empty code or "0" is answered with "0" and is neither stored nor given an id.
                return ("0");

            }
            //首先判断是否为内置的格式
            string builtIn = CfG.w(format.FormatCode);
            // Codes found by CfG.w get the id it returns, and nothing is added to this collection.
            if (builtIn != null)
            {
                //系统分配的格式化样式
                return (builtIn);
            }
            // A code already stored returns the id of the first stored format with that exact
            // code.
            for (int k = 0; k < formats.h(); k++)
            {
                if ((((CustomNumberFormat)formats.m(k)).FormatCode.Equals(format.FormatCode)))
                {
                    //返回唯一的StyleId
                    return ((CustomNumberFormat)formats.m(k)).Id;
                }
            }
            // A new format with no id takes the current CfG.j and raises it by one. For example,
            // with CfG.j at 10 the id becomes "10" and CfG.j becomes 11. A format that brings its
            // own id keeps it, and CfG.j is not checked against it here.
            if (format.Id.Equals(""))
            {
                //使用自增的格式ID
                format.Id = CfG.j + "";
                CfG.j++;
            }
            // The format object itself is stored, so its Id now also holds the assigned value.
            formats.Add(format);
            return (format.Id);
        }

        /// <summary>
        /// 通过格式ID得到对应的格式代码
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetFormatCode(string id)
        {
            // An empty id maps to "0" rather than to an empty code.
            if (id.Equals(""))
            {
                return "0";
            }
            //首先判断是否为内置的格式
            string builtIn = CfG.i(id);
            // The id is tried against CfG.i before the stored formats, so a stored format with the
            // same id is not returned.
            if (builtIn != null)
            {
                //系统分配的格式化样式
                return (builtIn);
            }
            // Returns the code of the first stored format with that exact id.
            for (int k = 0; k < formats.h(); k++)
            {
                if ((((CustomNumberFormat)formats.m(k)).Id.Equals(id)))
                {
                    return ((CustomNumberFormat)formats.m(k)).FormatCode;
                }
            }
            // An id that is neither found by CfG.i nor stored also gives "0".
            return "0";
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            formats.Clear();
        }

        /// <summary>
        /// Get the count of CellNumberFormat objects.
        /// 得到CellNumberFormat对象的个数
        /// 
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            int c = formats.h();
            return c;
        }

        /// <summary>
        /// 得到输出的样式
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {

            OJa buffer = new OJa();
            // One numFmt element per stored format, in insertion order, with its id and code.
            for (int k = 0; k < formats.h(); k++)
            {
                buffer.kO(CMJ.a("<numFmt numFmtId=\"{0}\" formatCode=\"{1}\" />",
                    ((CustomNumberFormat)formats.m(k)).Id, ((CustomNumberFormat)formats.m(k)).FormatCode));
            }
            string s = buffer.V();
            return s;
        }
    }

    /// <summary>
    /// 每个单元格的数字格式对象(格式ID及格式代码,例如(0.00,##0.0,###,##0.00等))
    /// </summary>
    internal sealed class CustomNumberFormat
    {

        /// <summary>
        /// 数字格式ID
        /// </summary>
        public string Id = "";
        /// <summary>
        /// 输出数字格式代码
        /// </summary>
        public string FormatCode = "";
        /// <summary>
        /// 自定义构造函数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="formatCode"></param>
        public CustomNumberFormat(string id, string formatCode)
        {
            // The id and code are stored as given; NumberFormatCollection.Add and GetOrAddId fill
            // in whichever is missing.
            Id = id;
            FormatCode = formatCode;
        }
    }
}
