/*
 * Shows a ConnectionStringBox in a fixed dialog with OK, Cancel and an optional Test Connection
 * button. OK and Cancel set the dialog result and close the form. Test passes the click on to a
 * stored handler, with the form as sender.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace App.DataProvider.EvdeFen {
    /// <summary>
    /// A form that hosts the ConnectionStringBox control.
    /// </summary>
    internal class ConnectionStringForm : Form {
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _btnTest;
        private ConnectionStringBox _connCtrl;
        /// <summary>
        /// Called by the Test Connection button; when it is null, clicking the button does nothing.
        /// </summary>
        private EventHandler _testConnectionHandler;

        #region Public methods and properties

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectionStringForm() : this(false) {
        }

        /// <summary>
        /// Dispose releases this container only when it is not null.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectionStringForm(bool showTestButton) {
            InitializeComponent();

            // Must follow InitializeComponent, because that call is what creates _btnTest.
            _btnTest.Visible = showTestButton;
        }

        #endregion

        #region UI event handlers

        private void _okButton_Click(object sender, EventArgs e) {
            // The designer also makes this the form's AcceptButton, so Enter closes the form with
            // OK through this handler.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void _testButton_Click(object sender, EventArgs e) {
            if (_testConnectionHandler != null) {
                // Passes the form as sender so the handler can reach the dialog and its
                // ConnectionStringBox.
                _testConnectionHandler(this, e);
            }
        }

        private void _cancelButton_Click(object sender, EventArgs e) {
            // Cancel is also the form's CancelButton, so pressing Esc ends here with
            // DialogResult.Cancel.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._btnTest = new System.Windows.Forms.Button();
            this._connCtrl = new ConnectionStringBox();
            this.SuspendLayout();
            // 
            // _okButton 
            // 
            this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._okButton.Location = new System.Drawing.Point(194, 365);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 23);
            this._okButton.TabIndex = 0;
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton 
            // 
            this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(275, 365);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 23);
            this._cancelButton.TabIndex = 0;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _btnTest 
            // 
            this._btnTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._btnTest.Location = new System.Drawing.Point(12, 365);
            this._btnTest.Name = "_btnTest";
            this._btnTest.Size = new System.Drawing.Size(100, 23);
            this._btnTest.TabIndex = 0;
            this._btnTest.Text = "Test Connection";
            this._btnTest.UseVisualStyleBackColor = true;
            this._btnTest.Click += new System.EventHandler(this._testButton_Click);
            // 
            // _connCtrl 
            // 
            this._connCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top
			    | System.Windows.Forms.AnchorStyles.Bottom)
			    | System.Windows.Forms.AnchorStyles.Left)
			    | System.Windows.Forms.AnchorStyles.Right)));
            this._connCtrl.Location = new System.Drawing.Point(12, 12);
            this._connCtrl.Name = "_connCtrl";
            this._connCtrl.Size = new System.Drawing.Size(338, 347);
            this._connCtrl.TabIndex = 1;
            // 
            // ConnectionStringForm 
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(362, 396);
            this.Controls.Add(this._connCtrl);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._btnTest);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionStringForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Connection String";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
