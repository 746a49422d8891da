// Stand-in for the maker's StructureView library: a control that draws a list of nodes with their
// icons, and turns clicks into node activations and icon state changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ApplicationSupport;

namespace StructureView
{
    public delegate void NodeActivated(StructureNode Node);
    public delegate void IconStateChanged(StructureNode Node, StructureStateIcon Icon);

    public class BorderPicture
    {
        public Bitmap Bmp;

        public BorderPicture(Session Session)
        {
        }
    }

    public class StructureIcon
    {
        public bool ZoomWhenActive = true;
        public BorderPicture Picture;

        public StructureIcon(Session Session)
        {
        }

        public static StructureIcon create(Session Session, Bitmap Bmp)
        {
            StructureIcon Icon = new StructureIcon(Session);
            Icon.Picture = new BorderPicture(Session);
            Icon.Picture.Bmp = Bmp;
            return Icon;
        }
    }

    /// <summary>
    /// An icon that shows Pictures[StateIndex] and, as its tooltip, Captions[StateIndex].
    /// </summary>
    public class StructureStateIcon : StructureIcon
    {
        public string IconID = "";
        public ArrayList Pictures = new ArrayList();
        public ArrayList Captions = new ArrayList();
        public int StateIndex = 0;

        public StructureStateIcon(Session Session) : base(Session)
        {
        }

        public object clone()
        {
            StructureStateIcon Clone = (StructureStateIcon)MemberwiseClone();
            Clone.Pictures = new ArrayList(Pictures);
            Clone.Captions = new ArrayList(Captions);
            return Clone;
        }
    }

    public class StructureNode
    {
        public string Text = "";
        public object Tag;
        public string SortKey = "";
        public ArrayList Icons = new ArrayList();

        public void addIcon(StructureIcon Icon)
        {
            Icons.Add(Icon);
        }
    }

    public class StructureViewCtrl : UserControl
    {
        public int Indent = 0;
        public Font NodeFont = SystemFonts.DefaultFont;
        public int RowHeight = 16;
        public int RowSpacing = 2;
        public bool Sorted = false;
        public event NodeActivated NodeActivateEvent;
        public event IconStateChanged IconStateChangeEvent;
        private List<StructureNode> Nodes = new List<StructureNode>();
        private StructureNode ActiveNode;
        private ToolTip Tip = new ToolTip();

        public StructureViewCtrl()
        {
            DoubleBuffered = true;
        }

        public StructureNode addNode(string Text, bool Redraw)
        {
            StructureNode Node = new StructureNode();
            Node.Text = Text;
            Nodes.Add(Node);
            if (Redraw) Display();
            return Node;
        }

        public void removeNode(StructureNode Node, bool Redraw)
        {
            Nodes.Remove(Node);
            if (ActiveNode == Node) ActiveNode = null;
            if (Redraw) Display();
        }

        public void removeAllNodes()
        {
            Nodes.Clear();
            ActiveNode = null;
        }

        public void Display()
        {
            Invalidate();
        }

        public StructureNode getActiveNode()
        {
            return ActiveNode;
        }

        public void setActiveNode(StructureNode Node)
        {
            ActiveNode = Node;
            Display();
            if (NodeActivateEvent != null) NodeActivateEvent(Node);
        }

        /// <summary>
        /// The node of the row at that point, or null below the last row.
        /// </summary>
        public StructureNode getNode(int X, int Y)
        {
            List<StructureNode> Rows = getRows();
            int Row = Y / (RowHeight + RowSpacing);
            return Y >= 0 && Row < Rows.Count ? Rows[Row] : null;
        }

        private List<StructureNode> getRows()
        {
            List<StructureNode> Rows = new List<StructureNode>(Nodes);
            if (Sorted) Rows.Sort(delegate(StructureNode A, StructureNode B) { return string.Compare(A.SortKey, B.SortKey); });
            return Rows;
        }

        private int getIconSize(StructureNode Node, StructureIcon Icon)
        {
            return Icon.ZoomWhenActive && Node == ActiveNode ? RowHeight + RowSpacing : RowHeight;
        }

        private BorderPicture getPicture(StructureIcon Icon)
        {
            StructureStateIcon State = Icon as StructureStateIcon;
            return State != null ? (BorderPicture)State.Pictures[State.StateIndex] : Icon.Picture;
        }

        private StructureIcon getIcon(StructureNode Node, int X)
        {
            int Left = Indent;
            foreach (StructureIcon Icon in Node.Icons)
            {
                int Size = getIconSize(Node, Icon);
                if (X >= Left && X < Left + Size) return Icon;
                Left += Size + RowSpacing;
            }
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            List<StructureNode> Rows = getRows();
            for (int i = 0; i < Rows.Count; i++)
            {
                StructureNode Node = Rows[i];
                int Top = i * (RowHeight + RowSpacing);
                int Left = Indent;
                foreach (StructureIcon Icon in Node.Icons)
                {
                    int Size = getIconSize(Node, Icon);
                    BorderPicture Picture = getPicture(Icon);
                    if (Picture != null && Picture.Bmp != null) e.Graphics.DrawImage(Picture.Bmp, Left, Top, Size, Size);
                    Left += Size + RowSpacing;
                }
                Size TextSize = TextRenderer.MeasureText(Node.Text, NodeFont);
                Rectangle TextBounds = new Rectangle(Left, Top, TextSize.Width, RowHeight + RowSpacing);
                if (Node == ActiveNode)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, TextBounds);
                    TextRenderer.DrawText(e.Graphics, Node.Text, NodeFont, TextBounds, SystemColors.HighlightText, TextFormatFlags.Left);
                }
                else
                {
                    TextRenderer.DrawText(e.Graphics, Node.Text, NodeFont, TextBounds, ForeColor, TextFormatFlags.Left);
                }
            }
        }

        /// <summary>
        /// A left click activates the node of its row, or null below the last row. On a state icon
        /// it also moves the icon to its next state, after the last back to the first.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            StructureNode Node = getNode(e.X, e.Y);
            setActiveNode(Node);
            StructureStateIcon State = Node == null ? null : getIcon(Node, e.X) as StructureStateIcon;
            if (State != null)
            {
                State.StateIndex = (State.StateIndex + 1) % State.Pictures.Count;
                Display();
                if (IconStateChangeEvent != null) IconStateChangeEvent(Node, State);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            StructureNode Node = getNode(e.X, e.Y);
            StructureStateIcon State = Node == null ? null : getIcon(Node, e.X) as StructureStateIcon;
            string Caption = State != null && State.StateIndex < State.Captions.Count ? ((Translation)State.Captions[State.StateIndex]).getTranslation() : "";
            if (Tip.GetToolTip(this) != Caption) Tip.SetToolTip(this, Caption);
        }
    }
}
