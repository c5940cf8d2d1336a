// Stand-in for the outside folder-picker dialog DirPicker.frmDirPicker, which can't be had here.
// It hands on to Windows Forms' FolderBrowserDialog.
using System.Windows.Forms;

namespace DirPicker
{
	public class frmDirPicker
	{
		private FolderBrowserDialog dialog = new FolderBrowserDialog();
		public bool CancelClicked = true;

		public string Description
		{
			set {dialog.Description = value;}
		}

		public string CurrentPath
		{
			get {return dialog.SelectedPath;}
		}

		public void ShowDialog()
		{
			CancelClicked = (dialog.ShowDialog() != DialogResult.OK);
		}
	}
}
