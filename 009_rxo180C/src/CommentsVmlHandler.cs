using System;
using System.Linq;

namespace rxo180C
{
    /// <summary>
    /// Reads and writes the VML drawing of cell comments.
    /// </summary>
    internal sealed class CommentsVmlHandler : Cxp
    {
        private CommentsVmlHandler.CommentShape currentShape;

        private string shapeLayoutXml;

        private string shapeTypeXml;

        /**
         * Instantiates a new comments VML handler.
         *
         * @param owner the owner of the comments
         */
        public CommentsVmlHandler(CMQ owner)
        {
            this.owner = owner;
        }

        private CMQ owner;

        private int state = 0;

        protected internal override void cR(string uri, string name, string qualifiedName, bool flag)
        {
            if (name.Equals("shapelayout"))
            {
                state = 1;
                E();
            }
            else if (name.Equals("shapetype"))
            {
                state = 2;
                E();
            }
            else if (name.Equals("shape"))
            {
                state = 3;

                currentShape = new CommentsVmlHandler.CommentShape();
                currentShape.SetId(T("id")); 

                currentShape.SetFillColor(T("fillcolor"));


                currentShape.SetType(T("type"));
                currentShape.SetStyle(T("style"));
                
                currentShape.SetInsetMode(T("insetmode"));
            }
            else if (name.Equals("ClientData") && state == 3)
            {
                currentShape.SetObjectType(T("ObjectType"));
                state = 4;
            }
            else if (name.Equals("textbox") ||
                name.Equals("fill") ||
                name.Equals("shadow") ||
                name.Equals("path") ||
                name.Equals("AutoFill"))
            {
                E();
            }
        }

        protected internal override void cs(string uri, string name, string qualifiedName, bool flag)
        {
            if (name.Equals("shapelayout"))
            {
                state = 0;
                shapeLayoutXml = q();
            }
            else if (name.Equals("shapetype"))
            {
                state = 0;
                shapeTypeXml = q();
            }
            else if (name.Equals("shape"))
            {
                state = 0;
                if ("Note".Equals(currentShape.GetObjectType()))
                {
                    owner.K(currentShape.GetRow(), currentShape.GetColumn(), currentShape);
                }
            }
            else if (name.Equals("ClientData") && state == 4)
            {
                state = 3;
            }
            else if (name.Equals("Anchor") && state == 4)
            {
                string anchorText = C();
                string[] parts = OIb.UI(anchorText, ",");
                try
                {
                    CxQ start = new CxQ(
                        OIb.P(parts[2])
                        , OIb.P(parts[0])
                        , OIb.P(parts[6])
                        , OIb.P(parts[4]));
                    CxQ end = new CxQ(
                        OIb.P(parts[3])
                        , OIb.P(parts[1])
                        , OIb.P(parts[7])
                        , OIb.P(parts[5]));

                    currentShape.SetAnchorStart(start);
                    currentShape.SetAnchorEnd(end);
                }
                catch (Exception) { }
            }
            else if (name.Equals("Row") && state == 4)
            {
                currentShape.SetRow(OIb.P(C()));
            }
            else if (name.Equals("Column") && state == 4)
            {
                currentShape.SetColumn(OIb.P(C()));
            }
            else
            {
                if (name.Equals("textbox") && state == 3)
                {
                    currentShape.SetTextboxXml(q());
                }
                else if (name.Equals("fill") && state == 3)
                {
                    currentShape.SetFillXml(q());
                }
                else if (name.Equals("shadow") && state == 3)
                {
                    currentShape.SetShadowXml(q());
                }
                else if (name.Equals("path") && state == 3)
                {
                    currentShape.SetPathXml(q());
                }
                else if (name.Equals("AutoFill") && state == 4)
                {
                    currentShape.SetAutoFillXml(q());
                }
            }
        }

        /**
         * Gets the comments schema.
         *
         * @return the comments schema
         */
        public string GetCommentsSchema()
        {
            OJa buffer = new OJa();

            buffer.kO("<xml xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">");

            if (!OIb.cE(shapeLayoutXml))
            {
                buffer.kO(shapeLayoutXml);
            }

            if (!OIb.cE(shapeTypeXml))
            {
                buffer.kO(shapeTypeXml);
            }

            buffer.kO(owner.dJ());

            buffer.kO("</xml>");

            string result = buffer.V();
            return result;
        }

        /**
         * The Class CommentShape.
         */
        public sealed class CommentShape
        {
            private int row = -1;

            private int column = -1;

            //-1表示不能解析
            private CxQ anchorStart = CxQ.U;

            private CxQ anchorEnd = CxQ.U;

            /**
             * The Object Type.
             */
            private string objectType;
            /**
             * The Id of Shape.
             */
            private string id;

            /**
             * The Type of Shape.
             */
            private string type;

            /**
             * The Style of Shape.
             */
            private string style;

            /**
             * The Fill Color of Comments.
             */
            private string fillColor;



            /**
             * The Inset Mode.
             */
            private string insetMode;

            /**
             * The Fill element.
             */
            private string fillXml;

            /**
             * The Shadow element.
             */
            private string shadowXml;

            /**
             * The Path element.
             */
            private string pathXml;

            /**
             * The Textbox element.
             */
            private string textboxXml;

            /**
             * The AutoFill element.
             */
            private string autoFillXml;

            /**
             * Gets the object type.
             *
             * @return the object type
             */
            public string GetObjectType()
            {
                string result = objectType;
                return result;
            }

            /**
             * Gets the index of row.
             *
             * @return the index of row
             */
            public int GetRow()
            {
                int result = row;
                return result;
            }

            /**
             * Gets the index of column.
             *
             * @return the index of column
             */
            public int GetColumn()
            {
                int result = column;
                return result;
            }

            /**
             * Sets the object type.
             *
             * @param value
             *            the new object type
             */
            public void SetObjectType(string value)
            {
                objectType = value;
            }

            /**
             * Sets the index of row.
             *
             * @param value
             *            the new index of row
             */
            public void SetRow(int value)
            {
                row = value;
            }

            /**
             * Sets the index of column.
             *
             * @param value
             *            the new index of column
             */
            public void SetColumn(int value)
            {
                column = value;
            }

            /**
             * Sets the Anchor Start.
             *
             * @param value
             *            the new anchor start
             */
            public void SetAnchorStart(CxQ value)
            {
                anchorStart = value;
            }

            /**
             * Sets the Anchor End.
             *
             * @param value
             *            the new anchor end
             */
            public void SetAnchorEnd(CxQ value)
            {
                anchorEnd = value;
            }

            /**
             * Sets the id.
             *
             * @param value
             *            the new id
             */
            public void SetId(string value)
            {
                id = value;
            }

            /**
             * Sets the type.
             *
             * @param value
             *            the new type
             */
            public void SetType(string value)
            {
                type = value;
            }

            /**
             * Sets the fill color.
             *
             * @param value
             *            the new fill color
             */
            public void SetFillColor(string value)
            {
                fillColor = value;
            }

            /**
             * Sets the inset mode.
             *
             * @param value
             *            the new inset mode
             */
            public void SetInsetMode(string value)
            {
                insetMode = value;
            }

            /**
             * Sets the fill element.
             *
             * @param value
             *            the new fill element
             */
            public void SetFillXml(string value)
            {
                fillXml = value;
            }

            /**
             * Sets the shadow element.
             *
             * @param value
             *            the new shadow element
             */
            public void SetShadowXml(string value)
            {
                shadowXml = value;
            }

            /**
             * Sets the path element.
             *
             * @param value
             *            the new path element
             */
            public void SetPathXml(string value)
            {
                pathXml = value;
            }

            /**
             * Sets the textbox element.
             *
             * @param value
             *            the new textbox element
             */
            public void SetTextboxXml(string value)
            {
                textboxXml = value;
            }

            /**
             * Sets the AutoFill element.
             *
             * @param value
             *            the new AutoFill element
             */
            public void SetAutoFillXml(string value)
            {
                autoFillXml = value;
            }

            /**
             * Sets the style.
             *
             * @param value
             *            the new style
             */
            public void SetStyle(string value)
            {
                style = value;
            }

            /**
             * Shifts the column and the anchor when columns are inserted or removed.
             *
             * @param from
             *            the first column affected
             * @param count
             *            the number of columns to shift
             */
            public void ShiftColumns(int from, int count)
            {
                if (column >= from)
                {
                    column += count;
                }
                if (!anchorStart.D() && anchorStart.B >= from)
                {
                    anchorStart.B += count;
                    anchorStart.s += count;
                    if (anchorStart.B < 0)
                    {
                        anchorStart = CxQ.U;
                    }
                }
            }

            /**
             * Shifts the row and the anchor when rows are inserted or removed.
             *
             * @param from
             *            the first row affected
             * @param count
             *            the number of rows to shift
             */
            public void ShiftRows(int from, int count)
            {
                if (row >= from)
                {
                    row += count;
                }
                if (!anchorStart.D() && anchorStart.V >= from)
                {
                    anchorStart.V += count;
                    anchorStart.x += count;
                    if (anchorStart.V < 0)
                    {
                        anchorStart = CxQ.U;
                    }
                }
            }

            /**
             * Gets the VML of this shape.
             *
             * @return the VML of this shape
             */
            public string ToXml()
            {
                OJa buffer = new OJa();

                buffer.kO("<v:shape");

                if (!OIb.cE(fillColor))
                {
                    buffer.kO(CMJ.m(" fillcolor=\"{0}\"", fillColor));
                }

                if (!OIb.cE(id))
                {
                    buffer.kO(CMJ.m(" id=\"{0}\"", id));
                }
                if (!OIb.cE(insetMode))
                {
                    buffer.kO(CMJ.m(" o:insetmode=\"{0}\"", insetMode));
                }
                if (!OIb.cE(style))
                {
                    buffer.kO(CMJ.m(" style=\"{0}\"", style));
                }
                if (!OIb.cE(type))
                {
                    buffer.kO(CMJ.m(" type=\"{0}\"", type));
                }

                buffer.kO(">");

                if (!OIb.cE(fillXml))
                {
                    buffer.kO(fillXml);
                }

                if (!OIb.cE(shadowXml))
                {
                    buffer.kO(shadowXml);
                }

                if (!OIb.cE(pathXml))
                {
                    buffer.kO(pathXml);
                }

                if (!OIb.cE(textboxXml))
                {
                    buffer.kO(textboxXml);
                }

                buffer.kO("<x:ClientData ObjectType=\"Note\">");

                if (!(anchorStart.D() || anchorEnd.D()))
                {
                    buffer.kO("<x:Anchor>");

                    buffer.kO(anchorStart.B).kO(", ").kO(anchorEnd.B).kO(", ")
                        .kO(anchorStart.V).kO(", ").kO(anchorEnd.V).kO(", ");

                    buffer.kO(anchorStart.s).kO(", ").kO(anchorEnd.s).kO(", ")
                        .kO(anchorStart.x).kO(", ").kO(anchorEnd.x);

                    buffer.kO("</x:Anchor>");
                }

                if (!OIb.cE(autoFillXml))
                {
                    buffer.kO(autoFillXml);
                }

                buffer.kO("<x:Row>").kO(row).kO("</x:Row>");
                buffer.kO("<x:Column>").kO(column).kO("</x:Column>");

                buffer.kO("</x:ClientData>");

                buffer.kO("</v:shape>");

                string result = buffer.V();
                return result;
            }
        }
    }
}
