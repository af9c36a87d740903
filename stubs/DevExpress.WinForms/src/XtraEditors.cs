// Stand-in for DevExpress XtraEditors (a commercial library no registry serves): the memo and label
// are WinForms TextBox and Label, the repository items carry the settings the grid reads. Only the
// members 002_PatternBuilder calls are here.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public bool AutoHeight { get; set; }

        public virtual bool ReadOnly { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A grid column with this editor shows a check box.</summary>
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public string Caption { get; set; }
    }

    public class RepositoryItemMemoEdit : RepositoryItem
    {
        private readonly TextBox _owner;

        /// <summary>
        /// The constructor is internal, so only a MemoEdit makes one here. DevExpress's constructor
        /// is public.
        /// </summary>
        internal RepositoryItemMemoEdit(TextBox owner)
        {
            _owner = owner;
        }

        public override bool ReadOnly
        {
            get { return _owner.ReadOnly; }
            set { _owner.ReadOnly = value; }
        }
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.XtraEditors.Repository;

    public class MemoEdit : TextBox
    {
        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
            Properties = new RepositoryItemMemoEdit(this);
        }

        public RepositoryItemMemoEdit Properties { get; }

        public object MenuManager { get; set; }
    }

    public class LabelControl : Label
    {
    }
}
