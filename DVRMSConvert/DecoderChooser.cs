/*
 * Fills a fixed dialog with whatever the Decoders property returns, after first asking
 * Conversion.Decoder to gather the decoders, and preselects the stored Decoder string. OK writes
 * the selected item's text back through Decoder, and Cancel closes the dialog without writing.
 * Subclasses supply both properties, so the list shown and the place the choice is stored depend
 * on them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DVR2WMVFE;

namespace DVRConvert2002
{
	/// <summary>
	/// Lists the decoders the converter reports, shows the stored one as selected, and stores
	/// the chosen one on OK. VideoChooser and AudioChooser name the list and the setting.
	/// </summary>
	public abstract class DecoderChooser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox decoderList;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public DecoderChooser()
		{
			InitializeComponent();
			// Called before Decoders is read, so whatever it gathers is there to list.
			Conversion.Decoder.GetDecoders();
			decoderList.Items.AddRange(Decoders);
			// A stored name that matches no listed item selects nothing.
			decoderList.SelectedItem = Decoder;
		}

		protected abstract object[] Decoders
		{
			get;
		}

		protected abstract string Decoder
		{
			get;
			set;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.decoderList = new System.Windows.Forms.ListBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// decoderList
			// 
			this.decoderList.Location = new System.Drawing.Point(8, 8);
			this.decoderList.Name = "decoderList";
			this.decoderList.Size = new System.Drawing.Size(272, 212);
			this.decoderList.TabIndex = 0;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(112, 232);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 24);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(200, 232);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// DecoderChooser
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(288, 264);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.decoderList,
																		  this.okButton,
																		  this.cancelButton});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DecoderChooser";
			this.ResumeLayout(false);

		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// With nothing selected the stored decoder stays.
			if (decoderList.SelectedItem != null)
				Decoder = decoderList.SelectedItem.ToString();
			Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
