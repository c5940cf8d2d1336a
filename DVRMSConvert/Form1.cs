/*
 * Queues DVR-MS recordings and drives the shared Conversion object from a Windows Forms window.
 * Paths come in through the open dialog or by drag and drop, and they are added to listBox1 and
 * Conversion.FilesToConvert together. When the user removes them, they leave both together. Start
 * calls Conversion.Start, sets conversionStatus to 1 and starts three timers: one counts elapsed
 * seconds, one polls the queue and the Finished flag, and one redraws progress from FileDuration
 * and CurrentPosition. While converting, the status poll drops list entries that Conversion has
 * removed from its own queue. Each Yes/No, priority and quality item writes its value to Reg, then
 * calls the matching Set...Checked method, which rebuilds the check marks from Reg.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using DVR2WMVFE;

namespace DVRMSConvert
{	
	/// <summary>
	/// Main window: keeps a queue of recordings in listBox1 and mirrors it into
	/// Conversion.FilesToConvert. It starts or cancels the conversion, polls its progress with
	/// timers, and stores every menu option through Reg.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button startButton;
		private System.Windows.Forms.Label filesCaption;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button dvrBrowseButton;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Label elapsedTimeLabel;
		private System.Windows.Forms.Label elapsedTimeCaption;
		private System.Windows.Forms.Label convertedCaption;
		private System.Windows.Forms.Label convertedLabel;
		private System.Windows.Forms.Label fileLengthCaption;
		private System.Windows.Forms.Label fileLengthLabel;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuPriority;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuPriorityHighest;
		private System.Windows.Forms.MenuItem menuPriorityAboveNormal;
		private System.Windows.Forms.MenuItem menuPriorityNormal;
		private System.Windows.Forms.MenuItem menuPriorityBelowNormal;
		private System.Windows.Forms.MenuItem menuPriorityLowest;
		private System.Windows.Forms.MenuItem menuAbout;
		/// <summary>
		/// The constructor and the Start... methods give these three timers their handlers and
		/// intervals. Both cancel in startButton_Click and the Finished branch of statusTimer_Tick
		/// stop all three.
		/// </summary>
		private System.Windows.Forms.Timer statusTimer = new Timer();
		private System.Windows.Forms.Timer progressTimer = new Timer();
		private System.Windows.Forms.Timer elapsedTimer = new Timer();
		private System.Windows.Forms.Timer tryDuration = new Timer();
		private System.Windows.Forms.Timer tryStartConversion = new Timer();
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuLoad;
		private System.Windows.Forms.MenuItem menuFileSeparator;
		private System.Windows.Forms.OpenFileDialog openPRXDialog;
		private System.Windows.Forms.ListBox listBox1;
		/// <summary>
		/// Counts elapsedTimer ticks since the last Start. ConvertFile resets it to 0, and
		/// elapsedTimer_Tick turns it into the elapsed-time label.
		/// </summary>
		private int elapsedSeconds = 0;
		private System.Windows.Forms.Label progressLabel;
		/// <summary>
		/// Set to 1 by ConvertFile. It goes back to 0 on cancel in startButton_Click, or in
		/// statusTimer_Tick once Conversion.Finished is true.
		/// </summary>
		private int conversionStatus = 0;

		private System.Windows.Forms.MenuItem reverseTitle;
		private System.Windows.Forms.MenuItem reverseTitleYes;
		private System.Windows.Forms.MenuItem reverseTitleNo;
		
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.ContextMenu listBoxMenu;
		private System.Windows.Forms.MenuItem listBoxMenuDelete;
		private System.Windows.Forms.MenuItem listBoxMenuAdd;
	
		private System.Windows.Forms.MenuItem deleteFileMenu;
		private System.Windows.Forms.MenuItem deleteFileMenuYes;
		private System.Windows.Forms.MenuItem deleteFileMenuNo;
		private System.Windows.Forms.MenuItem menuChoosePRXFile;
		
		/// <summary>
		/// The executable's folder with no trailing separator, filled in by the constructor. The
		/// built-in quality handlers append "\\" and a profile name to it.
		/// </summary>
		private string programLocation;
		
		private System.Windows.Forms.MenuItem menuEncodingQuality;
		private System.Windows.Forms.MenuItem menuHighVBR;
		private System.Windows.Forms.MenuItem menuMedVBR;
		private System.Windows.Forms.MenuItem menuLowVBR;
		private System.Windows.Forms.MenuItem menuHighCBR;
		private System.Windows.Forms.MenuItem menuMedCBR;
		private System.Windows.Forms.MenuItem menuLowCBR;
		private System.Windows.Forms.MenuItem menuQualitySeparator;
		
		private System.Windows.Forms.MenuItem saveCCMenu;
		private System.Windows.Forms.MenuItem saveCCYes;
		private System.Windows.Forms.MenuItem saveCCNo;
		
		private System.Windows.Forms.MenuItem titleFormatMenu;
		private System.Windows.Forms.MenuItem titleFormatMenuYes;
		private System.Windows.Forms.MenuItem titleFormatMenuNo;
		
		private System.Windows.Forms.MenuItem twoPassFileMenu;
		private System.Windows.Forms.MenuItem twoPassFileYes;
		private System.Windows.Forms.MenuItem twoPassFileNo;
		
		private System.Windows.Forms.MenuItem compatibilityModeMenu;
		private System.Windows.Forms.MenuItem compatibilityModeYes;
		private System.Windows.Forms.MenuItem compatibilityModeNo;
		private System.Windows.Forms.MenuItem outputDirectory;
		
		private System.Windows.Forms.MenuItem enableLogMenu;
		private System.Windows.Forms.MenuItem enableLogYes;
		private System.Windows.Forms.MenuItem enableLogNo;
		private System.Windows.Forms.MenuItem menuPreferredDecoder;
		private System.Windows.Forms.MenuItem menuVideoDecoder;
		private System.Windows.Forms.MenuItem menuAudioDecoder;
		/// <summary>
		/// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			// The controls and menu items must exist before the Set...Checked calls below touch
			// their Checked flags.
			InitializeComponent();
			// This runs before SetQualityChecked so the profile menu reflects a profile path that
			// exists on disk.
			CheckForPRXFile();
			// Stores the executable's folder, with no trailing separator, through Reg.
			Reg.ProgramLocation = GetProgramLocation();
			//Assign the priority here, in case we can't get it from the registry
			Reg.ProgramPriority = Reg.ProgramPriority;
			// Each Set...Checked call below rebuilds a Yes/No or radio-style menu group from the
			// stored setting, so the menus match the registry at startup.
			SetPriorityChecked();
			SetReverseTitleChecked();
			SetDeleteFileChecked();
			SetQualityChecked();
			SetCCChecked();
			SetFileNameType();
			Set2Pass();
			SetCompatibilityMode();
			SetErrorLogChecked();
			// The elapsedTimer and statusTimer handlers are attached once, here. progressTimer
			// gets its handler in StartProgressBar instead.
			elapsedTimer.Tick += new System.EventHandler(elapsedTimer_Tick);
			statusTimer.Tick +=new EventHandler(statusTimer_Tick);

			programLocation = GetProgramLocation();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The contained components are released only on an explicit Dispose, not when called
			// from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.startButton = new System.Windows.Forms.Button();
			this.filesCaption = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.progressLabel = new System.Windows.Forms.Label();
			this.dvrBrowseButton = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.elapsedTimeLabel = new System.Windows.Forms.Label();
			this.elapsedTimeCaption = new System.Windows.Forms.Label();
			this.convertedCaption = new System.Windows.Forms.Label();
			this.convertedLabel = new System.Windows.Forms.Label();
			this.fileLengthCaption = new System.Windows.Forms.Label();
			this.fileLengthLabel = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuLoad = new System.Windows.Forms.MenuItem();
			this.menuFileSeparator = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuEncodingQuality = new System.Windows.Forms.MenuItem();
			this.menuHighVBR = new System.Windows.Forms.MenuItem();
			this.menuMedVBR = new System.Windows.Forms.MenuItem();
			this.menuLowVBR = new System.Windows.Forms.MenuItem();
			this.menuHighCBR = new System.Windows.Forms.MenuItem();
			this.menuMedCBR = new System.Windows.Forms.MenuItem();
			this.menuLowCBR = new System.Windows.Forms.MenuItem();
			this.menuQualitySeparator = new System.Windows.Forms.MenuItem();
			this.menuChoosePRXFile = new System.Windows.Forms.MenuItem();
			this.twoPassFileMenu = new System.Windows.Forms.MenuItem();
			this.twoPassFileYes = new System.Windows.Forms.MenuItem();
			this.twoPassFileNo = new System.Windows.Forms.MenuItem();
			this.saveCCMenu = new System.Windows.Forms.MenuItem();
			this.saveCCYes = new System.Windows.Forms.MenuItem();
			this.saveCCNo = new System.Windows.Forms.MenuItem();
			this.compatibilityModeMenu = new System.Windows.Forms.MenuItem();
			this.compatibilityModeYes = new System.Windows.Forms.MenuItem();
			this.compatibilityModeNo = new System.Windows.Forms.MenuItem();
			this.menuPriority = new System.Windows.Forms.MenuItem();
			this.menuPriorityHighest = new System.Windows.Forms.MenuItem();
			this.menuPriorityAboveNormal = new System.Windows.Forms.MenuItem();
			this.menuPriorityNormal = new System.Windows.Forms.MenuItem();
			this.menuPriorityBelowNormal = new System.Windows.Forms.MenuItem();
			this.menuPriorityLowest = new System.Windows.Forms.MenuItem();
			this.titleFormatMenu = new System.Windows.Forms.MenuItem();
			this.titleFormatMenuYes = new System.Windows.Forms.MenuItem();
			this.titleFormatMenuNo = new System.Windows.Forms.MenuItem();
			this.reverseTitle = new System.Windows.Forms.MenuItem();
			this.reverseTitleYes = new System.Windows.Forms.MenuItem();
			this.reverseTitleNo = new System.Windows.Forms.MenuItem();
			this.deleteFileMenu = new System.Windows.Forms.MenuItem();
			this.deleteFileMenuYes = new System.Windows.Forms.MenuItem();
			this.deleteFileMenuNo = new System.Windows.Forms.MenuItem();
			this.enableLogMenu = new System.Windows.Forms.MenuItem();
			this.enableLogYes = new System.Windows.Forms.MenuItem();
			this.enableLogNo = new System.Windows.Forms.MenuItem();
			this.outputDirectory = new System.Windows.Forms.MenuItem();
			this.menuPreferredDecoder = new System.Windows.Forms.MenuItem();
			this.menuVideoDecoder = new System.Windows.Forms.MenuItem();
			this.menuAudioDecoder = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.openPRXDialog = new System.Windows.Forms.OpenFileDialog();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.listBoxMenu = new System.Windows.Forms.ContextMenu();
			this.listBoxMenuAdd = new System.Windows.Forms.MenuItem();
			this.listBoxMenuDelete = new System.Windows.Forms.MenuItem();
			this.deleteButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// startButton
			// 
			this.startButton.Location = new System.Drawing.Point(272, 264);
			this.startButton.Name = "startButton";
			this.startButton.Size = new System.Drawing.Size(120, 32);
			this.startButton.TabIndex = 0;
			this.startButton.Text = "Start";
			this.startButton.Click += new System.EventHandler(this.startButton_Click);
			// 
			// filesCaption
			// 
			this.filesCaption.Location = new System.Drawing.Point(8, 16);
			this.filesCaption.Name = "filesCaption";
			this.filesCaption.Size = new System.Drawing.Size(168, 16);
			this.filesCaption.TabIndex = 4;
			this.filesCaption.Text = "DVR-MS File(s)";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 224);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(640, 24);
			this.progressBar1.TabIndex = 7;
			// 
			// progressLabel
			// 
			this.progressLabel.Location = new System.Drawing.Point(8, 192);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(360, 16);
			this.progressLabel.TabIndex = 6;
			this.progressLabel.Text = "Progress";
			// 
			// dvrBrowseButton
			// 
			this.dvrBrowseButton.Location = new System.Drawing.Point(552, 40);
			this.dvrBrowseButton.Name = "dvrBrowseButton";
			this.dvrBrowseButton.Size = new System.Drawing.Size(96, 24);
			this.dvrBrowseButton.TabIndex = 8;
			this.dvrBrowseButton.Text = "Add File(s)";
			this.dvrBrowseButton.Click += new System.EventHandler(this.dvrBrowseButton_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Multiselect = true;
			this.openFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog1_FileOk);
			// 
			// elapsedTimeLabel
			// 
			this.elapsedTimeLabel.Location = new System.Drawing.Point(592, 280);
			this.elapsedTimeLabel.Name = "elapsedTimeLabel";
			this.elapsedTimeLabel.Size = new System.Drawing.Size(56, 16);
			this.elapsedTimeLabel.TabIndex = 10;
			this.elapsedTimeLabel.Text = "0 : 00";
			this.elapsedTimeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// elapsedTimeCaption
			// 
			this.elapsedTimeCaption.Location = new System.Drawing.Point(512, 280);
			this.elapsedTimeCaption.Name = "elapsedTimeCaption";
			this.elapsedTimeCaption.Size = new System.Drawing.Size(80, 16);
			this.elapsedTimeCaption.TabIndex = 11;
			this.elapsedTimeCaption.Text = "Elapsed Time:";
			// 
			// convertedCaption
			// 
			this.convertedCaption.Location = new System.Drawing.Point(8, 280);
			this.convertedCaption.Name = "convertedCaption";
			this.convertedCaption.Size = new System.Drawing.Size(80, 16);
			this.convertedCaption.TabIndex = 13;
			this.convertedCaption.Text = "Converted:";
			// 
			// convertedLabel
			// 
			this.convertedLabel.Location = new System.Drawing.Point(88, 280);
			this.convertedLabel.Name = "convertedLabel";
			this.convertedLabel.Size = new System.Drawing.Size(56, 16);
			this.convertedLabel.TabIndex = 12;
			this.convertedLabel.Text = "0 : 00";
			this.convertedLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// fileLengthCaption
			// 
			this.fileLengthCaption.Location = new System.Drawing.Point(8, 264);
			this.fileLengthCaption.Name = "fileLengthCaption";
			this.fileLengthCaption.Size = new System.Drawing.Size(80, 16);
			this.fileLengthCaption.TabIndex = 15;
			this.fileLengthCaption.Text = "File Length:";
			// 
			// fileLengthLabel
			// 
			this.fileLengthLabel.Location = new System.Drawing.Point(88, 264);
			this.fileLengthLabel.Name = "fileLengthLabel";
			this.fileLengthLabel.Size = new System.Drawing.Size(56, 16);
			this.fileLengthLabel.TabIndex = 14;
			this.fileLengthLabel.Text = "0 : 00";
			this.fileLengthLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuFile,
																					   this.menuOptions,
																					   this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuLoad,
																					  this.menuFileSeparator,
																					  this.menuExit});
			this.menuFile.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.menuFile.Text = "&File";
			// 
			// menuLoad
			// 
			this.menuLoad.Index = 0;
			this.menuLoad.Text = "Add File(s)";
			this.menuLoad.Click += new System.EventHandler(this.menuLoad_Click);
			// 
			// menuFileSeparator
			// 
			this.menuFileSeparator.Index = 1;
			this.menuFileSeparator.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 2;
			this.menuExit.Text = "&Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuOptions
			// 
			this.menuOptions.Index = 1;
			this.menuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuEncodingQuality,
																						 this.menuPreferredDecoder,
																						 this.compatibilityModeMenu,
																						 this.saveCCMenu,
																						 this.menuPriority,
																						 this.titleFormatMenu,
																						 this.reverseTitle,
																						 this.deleteFileMenu,
																						 this.enableLogMenu,
																						 this.outputDirectory});
			this.menuOptions.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuOptions.Text = "&Options";
			// 
			// menuEncodingQuality
			// 
			this.menuEncodingQuality.Index = 0;
			this.menuEncodingQuality.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								 this.menuHighVBR,
																								 this.menuMedVBR,
																								 this.menuLowVBR,
																								 this.menuHighCBR,
																								 this.menuMedCBR,
																								 this.menuLowCBR,
																								 this.menuQualitySeparator,
																								 this.menuChoosePRXFile,
																								 this.twoPassFileMenu});
			this.menuEncodingQuality.Text = "Encoding Quality";
			// 
			// menuHighVBR
			// 
			this.menuHighVBR.Index = 0;
			this.menuHighVBR.Text = "NTSC VBR";
			this.menuHighVBR.Click += new System.EventHandler(this.menuHighVBR_Click);
			// 
			// menuMedVBR
			// 
			this.menuMedVBR.Index = 1;
			this.menuMedVBR.Text = "PAL VBR";
			this.menuMedVBR.Click += new System.EventHandler(this.menuMedVBR_Click);
			// 
			// menuLowVBR
			// 
			this.menuLowVBR.Index = 2;
			this.menuLowVBR.Text = "PocketPC VBR";
			this.menuLowVBR.Click += new System.EventHandler(this.menuLowVBR_Click);
			// 
			// menuHighCBR
			// 
			this.menuHighCBR.Index = 3;
			this.menuHighCBR.Text = "NTSC CBR";
			this.menuHighCBR.Click += new System.EventHandler(this.menuHighCBR_Click);
			// 
			// menuMedCBR
			// 
			this.menuMedCBR.Index = 4;
			this.menuMedCBR.Text = "PAL CBR";
			this.menuMedCBR.Click += new System.EventHandler(this.menuMedCBR_Click);
			// 
			// menuLowCBR
			// 
			this.menuLowCBR.Index = 5;
			this.menuLowCBR.Text = "PocketPC CBR";
			this.menuLowCBR.Click += new System.EventHandler(this.menuLowCBR_Click);
			// 
			// menuQualitySeparator
			// 
			this.menuQualitySeparator.Index = 6;
			this.menuQualitySeparator.Text = "-";
			// 
			// menuChoosePRXFile
			// 
			this.menuChoosePRXFile.Index = 7;
			this.menuChoosePRXFile.Text = "Choose PRX File";
			this.menuChoosePRXFile.Click += new System.EventHandler(this.menuChoosePRXFile_Click);
			// 
			// twoPassFileMenu
			// 
			this.twoPassFileMenu.Index = 8;
			this.twoPassFileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.twoPassFileYes,
																							 this.twoPassFileNo});
			this.twoPassFileMenu.Text = "2 Pass File";
			// 
			// twoPassFileYes
			// 
			this.twoPassFileYes.Index = 0;
			this.twoPassFileYes.Text = "Yes";
			this.twoPassFileYes.Click += new System.EventHandler(this.twoPassFileYes_Click);
			// 
			// twoPassFileNo
			// 
			this.twoPassFileNo.Index = 1;
			this.twoPassFileNo.Text = "No";
			this.twoPassFileNo.Click += new System.EventHandler(this.twoPassFileNo_Click);
			// 
			// saveCCMenu
			// 
			this.saveCCMenu.Index = 3;
			this.saveCCMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.saveCCYes,
																						this.saveCCNo});
			this.saveCCMenu.Text = "Save Closed Captioning";
			// 
			// saveCCYes
			// 
			this.saveCCYes.Index = 0;
			this.saveCCYes.Text = "Yes";
			this.saveCCYes.Click += new System.EventHandler(this.saveCCYes_Click);
			// 
			// saveCCNo
			// 
			this.saveCCNo.Index = 1;
			this.saveCCNo.Text = "No";
			this.saveCCNo.Click += new System.EventHandler(this.saveCCNo_Click);
			// 
			// compatibilityModeMenu
			// 
			this.compatibilityModeMenu.Index = 2;
			this.compatibilityModeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.compatibilityModeYes,
																								  this.compatibilityModeNo});
			this.compatibilityModeMenu.Text = "Compatibility Mode";
			// 
			// compatibilityModeYes
			// 
			this.compatibilityModeYes.Index = 0;
			this.compatibilityModeYes.Text = "Yes";
			this.compatibilityModeYes.Click += new System.EventHandler(this.compatibilityModeYes_Click);
			// 
			// compatibilityModeNo
			// 
			this.compatibilityModeNo.Index = 1;
			this.compatibilityModeNo.Text = "No";
			this.compatibilityModeNo.Click += new System.EventHandler(this.compatibilityModeNo_Click);
			// 
			// menuPriority
			// 
			this.menuPriority.Index = 4;
			this.menuPriority.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuPriorityHighest,
																					   this.menuPriorityAboveNormal,
																					   this.menuPriorityNormal,
																					   this.menuPriorityBelowNormal,
																					   this.menuPriorityLowest});
			this.menuPriority.Text = "Priority";
			// 
			// menuPriorityHighest
			// 
			this.menuPriorityHighest.Index = 0;
			this.menuPriorityHighest.Text = "Highest";
			this.menuPriorityHighest.Click += new System.EventHandler(this.menuPriorityHighest_Click);
			// 
			// menuPriorityAboveNormal
			// 
			this.menuPriorityAboveNormal.Index = 1;
			this.menuPriorityAboveNormal.Text = "Above Normal";
			this.menuPriorityAboveNormal.Click += new System.EventHandler(this.menuPriorityAboveNormal_Click);
			// 
			// menuPriorityNormal
			// 
			this.menuPriorityNormal.Index = 2;
			this.menuPriorityNormal.Text = "Normal";
			this.menuPriorityNormal.Click += new System.EventHandler(this.menuPriorityNormal_Click);
			// 
			// menuPriorityBelowNormal
			// 
			this.menuPriorityBelowNormal.Index = 3;
			this.menuPriorityBelowNormal.Text = "Below Normal";
			this.menuPriorityBelowNormal.Click += new System.EventHandler(this.menuPriorityBelowNormal_Click);
			// 
			// menuPriorityLowest
			// 
			this.menuPriorityLowest.Index = 4;
			this.menuPriorityLowest.Text = "Lowest";
			this.menuPriorityLowest.Click += new System.EventHandler(this.menuPriorityLowest_Click);
			// 
			// titleFormatMenu
			// 
			this.titleFormatMenu.Index = 5;
			this.titleFormatMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.titleFormatMenuYes,
																							 this.titleFormatMenuNo});
			this.titleFormatMenu.Text = "Save File As: Title - Subtitle.wmv";
			// 
			// titleFormatMenuYes
			// 
			this.titleFormatMenuYes.Index = 0;
			this.titleFormatMenuYes.Text = "Yes";
			this.titleFormatMenuYes.Click += new System.EventHandler(this.titleFormatMenuYes_Click);
			// 
			// titleFormatMenuNo
			// 
			this.titleFormatMenuNo.Index = 1;
			this.titleFormatMenuNo.Text = "No";
			this.titleFormatMenuNo.Click += new System.EventHandler(this.titleFormatMenuNo_Click);
			// 
			// reverseTitle
			// 
			this.reverseTitle.Index = 6;
			this.reverseTitle.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.reverseTitleYes,
																						  this.reverseTitleNo});
			this.reverseTitle.Text = "Reverse Title In MCE";
			// 
			// reverseTitleYes
			// 
			this.reverseTitleYes.Index = 0;
			this.reverseTitleYes.Text = "Yes";
			this.reverseTitleYes.Click += new System.EventHandler(this.reverseTitleYes_Click);
			// 
			// reverseTitleNo
			// 
			this.reverseTitleNo.Index = 1;
			this.reverseTitleNo.Text = "No";
			this.reverseTitleNo.Click += new System.EventHandler(this.reverseTitleNo_Click);
			// 
			// deleteFileMenu
			// 
			this.deleteFileMenu.Index = 7;
			this.deleteFileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.deleteFileMenuYes,
																							this.deleteFileMenuNo});
			this.deleteFileMenu.Text = "Delete File After Converting";
			// 
			// deleteFileMenuYes
			// 
			this.deleteFileMenuYes.Index = 0;
			this.deleteFileMenuYes.Text = "Yes";
			this.deleteFileMenuYes.Click += new System.EventHandler(this.deleteFileMenuYes_Click);
			// 
			// deleteFileMenuNo
			// 
			this.deleteFileMenuNo.Index = 1;
			this.deleteFileMenuNo.Text = "No";
			this.deleteFileMenuNo.Click += new System.EventHandler(this.deleteFileMenuNo_Click);
			// 
			// enableLogMenu
			// 
			this.enableLogMenu.Index = 8;
			this.enableLogMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.enableLogYes,
																						   this.enableLogNo});
			this.enableLogMenu.Text = "Enable Logging";
			// 
			// enableLogYes
			// 
			this.enableLogYes.Index = 0;
			this.enableLogYes.Text = "Yes";
			this.enableLogYes.Click += new System.EventHandler(this.enableLogYes_Click);
			// 
			// enableLogNo
			// 
			this.enableLogNo.Index = 1;
			this.enableLogNo.Text = "No";
			this.enableLogNo.Click += new System.EventHandler(this.enableLogNo_Click);
			// 
			// outputDirectory
			// 
			this.outputDirectory.Index = 9;
			this.outputDirectory.Text = "Choose Output Directory";
			this.outputDirectory.Click += new System.EventHandler(this.outputDirectory_Click);
			// 
			// menuPreferredDecoder
			// 
			this.menuPreferredDecoder.Index = 1;
			this.menuPreferredDecoder.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuVideoDecoder,
																					   this.menuAudioDecoder});
			this.menuPreferredDecoder.Text = "Choose Prefered Decoder";
			// 
			// menuVideoDecoder
			// 
			this.menuVideoDecoder.Index = 0;
			this.menuVideoDecoder.Text = "Video";
			this.menuVideoDecoder.Click += new System.EventHandler(this.menuVideoDecoder_Click);
			// 
			// menuAudioDecoder
			// 
			this.menuAudioDecoder.Index = 1;
			this.menuAudioDecoder.Text = "Audio";
			this.menuAudioDecoder.Click += new System.EventHandler(this.menuAudioDecoder_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 2;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuAbout});
			this.menuHelp.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.menuHelp.Text = "&Help";
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 0;
			this.menuAbout.Text = "&About";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// openPRXDialog
			// 
			this.openPRXDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.openPRXDialog_FileOk);
			// 
			// listBox1
			// 
			this.listBox1.AllowDrop = true;
			this.listBox1.ContextMenu = this.listBoxMenu;
			this.listBox1.Location = new System.Drawing.Point(8, 40);
			this.listBox1.Name = "listBox1";
			this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this.listBox1.Size = new System.Drawing.Size(528, 134);
			this.listBox1.TabIndex = 16;
			this.listBox1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listBox1_DragDrop);
			this.listBox1.DragEnter += new System.Windows.Forms.DragEventHandler(this.listBox1_DragEnter);
			// 
			// listBoxMenu
			// 
			this.listBoxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.listBoxMenuAdd,
																						 this.listBoxMenuDelete});
			// 
			// listBoxMenuAdd
			// 
			this.listBoxMenuAdd.Index = 0;
			this.listBoxMenuAdd.Text = "Add File(s)";
			this.listBoxMenuAdd.Click += new System.EventHandler(this.listBoxMenuAdd_Click);
			// 
			// listBoxMenuDelete
			// 
			this.listBoxMenuDelete.Index = 1;
			this.listBoxMenuDelete.Text = "Delete File(s)";
			this.listBoxMenuDelete.Click += new System.EventHandler(this.listBoxMenuDelete_Click);
			// 
			// deleteButton
			// 
			this.deleteButton.Location = new System.Drawing.Point(552, 80);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(96, 24);
			this.deleteButton.TabIndex = 17;
			this.deleteButton.Text = "Remove File(s)";
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(656, 315);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.deleteButton,
																		  this.listBox1,
																		  this.fileLengthCaption,
																		  this.fileLengthLabel,
																		  this.convertedCaption,
																		  this.convertedLabel,
																		  this.elapsedTimeCaption,
																		  this.elapsedTimeLabel,
																		  this.dvrBrowseButton,
																		  this.progressBar1,
																		  this.progressLabel,
																		  this.filesCaption,
																		  this.startButton});
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "DVR 2 WMV Standalone";
			this.ResumeLayout(false);

		}
		#endregion

		//	The main entry point for the application.
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until the form closes. The STAThread attribute is required for
			// the common dialogs and OLE drag and drop used by this form.
			Application.Run(new Form1());
		}

		/// <summary>
		/// Shared by the Add button, File &gt; Add File(s) and the list's context menu. Neither
		/// sender nor e is read.
		/// </summary>
		private void dvrBrowseButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The registry read may throw. The dialog then opens at its default folder.
				openFileDialog1.InitialDirectory = Reg.RecordedTVFolderForStandalone;
			}
			catch(Exception ){}
			// The first filter entry is selected by default, so only .dvr-ms files are listed
			// until the user picks All.
			openFileDialog1.Filter = "dvr-ms|*.dvr-ms|All|*.*";
			// The queue is filled in openFileDialog1_FileOk, not here.
			openFileDialog1.ShowDialog();
		
		}

		/// <summary>
		/// Runs only when the user confirms the dialog. A cancelled dialog adds nothing.
		/// </summary>
		private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			foreach(String file in this.openFileDialog1.FileNames)
			{
				// A path already in the list is skipped, which keeps duplicates out of both the
				// list and the conversion queue.
				if(!this.listBox1.Items.Contains(file))
				{
					this.listBox1.Items.Add(file);
					Conversion.FilesToConvert.Add(file);
				}
			}
			UnselectLBItems();
		}

		private void listBox1_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// The drop is allowed only for file drops. Any other data leaves Effect at None, so
			// DragDrop does not fire for it.
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
				e.Effect = DragDropEffects.All;
		}

		private void listBox1_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// The cast holds because DragEnter accepts only FileDrop data, which arrives as an
			// array of full path strings.
			string [] data = (string[]) e.Data.GetData(DataFormats.FileDrop);
			foreach(string file in data)
			{
				// Dropped files are filtered by extension, while the dialog's "All" filter lets
				// any file through.
				if(file.EndsWith("dvr-ms") && !this.listBox1.Items.Contains(file))
				{
					this.listBox1.Items.Add(file);
					Conversion.FilesToConvert.Add(file);
				}
			}
			UnselectLBItems();
		}

		/// <summary>
		/// Called after every add. It leaves nothing selected, so the Remove button acts only on
		/// entries the user selects afterwards.
		/// </summary>
		private void UnselectLBItems()
		{
			for(int i = 0; i < listBox1.Items.Count; i++)
				listBox1.SetSelected(i, false);

			// conversionStatus 0 means idle and 1 means converting. While converting, index 0 is
			// reselected after the selection is cleared, when the list has one.
			if(conversionStatus == 1 && listBox1.Items.Count > 0)
				listBox1.SelectedIndex = 0;
		}

		private void startButton_Click(object sender, System.EventArgs e)
		{
			// The same button starts or cancels, depending on conversionStatus.
			if(conversionStatus == 0)
			{
				// Start needs at least one queued path. An empty list only shows a message and
				// changes no state.
				if(listBox1.Items.Count > 0)
				{
					ConvertFile();
				}
				else
				{
					MessageBox.Show("Please Select At Least One File To Convert");
				}
			}
			else if (conversionStatus == 1)
			{
				// On cancel, all timers stop so the labels and the list freeze at their last
				// values.
				Conversion.Stop();
				conversionStatus = 0;
				startButton.Text = "Start";
				elapsedTimer.Stop();
				progressTimer.Stop();
				statusTimer.Stop();
			}		
		}	

		private void ConvertFile()
		{
			// Elapsed time restarts from zero on each Start.
			elapsedSeconds = 0;
			try
			{
				// If Start fails, the error is logged, shown, and the process exits with code 1.
				// The UI state below is changed only after Start returns normally.
				Conversion.Start();
			} 
			catch(COMException comEx)
			{
				// The log is written before the message box appears, so the record exists while
				// the box waits and the process exits right after.
				DVR2WMVFE.Error.Logging.WriteTime();
				DVR2WMVFE.Error.Logging.WriteLine(DVR2WMVFE.Error.GetErrorString(comEx));
				MessageBox.Show(DVR2WMVFE.Error.GetErrorString(comEx) + "\n\nThe program will now exit", "DVR 2 WMV Error");
				Environment.Exit(1);
			} 
			catch(Exception e)
			{
				DVR2WMVFE.Error.Logging.WriteTime();
				DVR2WMVFE.Error.Logging.WriteLine(e.Message);
				DVR2WMVFE.Error.Logging.WriteLine(e.StackTrace);
				MessageBox.Show("Error Converting File\n\nThe Program Will Now Exit\n\n" + e.Message + "\n\n" + e.StackTrace, "DVR 2 WMV Error");
				Environment.Exit(1);
			}
			// The button becomes Cancel and conversionStatus becomes 1 before the timers start, so
			// the first tick sees the converting state.
			startButton.Text = "Cancel";
			conversionStatus = 1;
			StartElapsedTime();
			CheckStatus();
			StartProgressBar();
		}
		
		private void CheckStatus()
		{
			
			// The queue and the finished flag are polled every 3 seconds.
			statusTimer.Interval = 3000;
			statusTimer.Start();	
		}
		
		private void statusTimer_Tick(Object sender, EventArgs e)
		{
			// i only advances when nothing is removed, because a removal shifts the next item down
			// into slot i. Items that Conversion has dropped from its queue disappear from the
			// list here.
			for(int i = 0; i < listBox1.Items.Count;)
			{
				if(!Conversion.FilesToConvert.Contains(listBox1.Items[i].ToString()))
				{
					// Remove takes the string and removes the first equal entry. That entry is
					// item i, because the add paths keep duplicates out of the list.
					listBox1.Items.Remove(listBox1.Items[i].ToString());
				}
				else
				{
					i++;
				}
			}
			
			// When the conversion reports Finished, all three timers stop so no more polling
			// happens.
			if(Conversion.Finished)
			{
				conversionStatus = 0;
				startButton.Text = "Start";
				elapsedTimer.Stop();
				progressTimer.Stop();
				statusTimer.Stop();
			}
			
		}
		
		private void StartProgressBar()
		{
			progressTimer.Tick +=new EventHandler(progressTimer_Tick);
			// The progress bar refreshes every 3 seconds, the same rate as the status poll.
			progressTimer.Interval = 3000;
			progressTimer.Start();
		}

		private void progressTimer_Tick(Object sender, EventArgs e)
		{
			RunProgressBar();
		}

		private void RunProgressBar()
		{
			// The bounds are recomputed on every tick from Conversion's current values, so they
			// follow whatever file length Conversion reports at that moment.
			progressBar1.Minimum = 1;
			// Conversion times are in 100-nanosecond ticks, so dividing by 10,000,000 gives
			// seconds. For example, 36,000,000,000 ticks becomes a Maximum of 3600, one hour.
			// Math.Abs keeps Maximum from going negative.
			progressBar1.Maximum = Math.Abs((int)(Conversion.FileDuration / TimeSpan.TicksPerSecond));
			progressBar1.Step = 1;
			try
			{
			// The Value setter throws when the number falls outside Minimum..Maximum. The catch
			// handles that case instead of letting it reach the timer.
			progressBar1.Value = (int)(Conversion.CurrentPosition / TimeSpan.TicksPerSecond);
			}
			catch(Exception ){
				// Only an overshoot is clamped to Maximum. A value below Minimum, such as position
				// 0 against Minimum 1, throws and leaves the bar at its previous value.
				if((int)(Conversion.CurrentPosition / TimeSpan.TicksPerSecond) > progressBar1.Maximum)
				progressBar1.Value = progressBar1.Maximum;
			}
			// PerformStep adds Step (1) on top of the value just set, and never goes past Maximum.
			progressBar1.PerformStep();
			// Both labels take tick counts, the same units Conversion reports.
			convertedLabel.Text = Operations.ConvertToTime(Conversion.CurrentPosition);
			fileLengthLabel.Text = Operations.ConvertToTime(Conversion.FileDuration);
		}
		
		private void StartElapsedTime()
		{
			// The elapsed-time label ticks once per second.
			elapsedTimer.Interval = 1000;
			elapsedTimer.Start();
		}
		
		private void elapsedTimer_Tick(Object sender, EventArgs e)
		{
			// This counts timer ticks, not clock time, so the label runs behind if the UI thread
			// is busy and ticks are delayed.
			elapsedSeconds++;
			// The seconds count is turned back into ticks so ConvertToTime can be reused. For
			// example, 90 s becomes 900,000,000 ticks.
			elapsedTimeLabel.Text = Operations.ConvertToTime(elapsedSeconds * TimeSpan.TicksPerSecond);
		}
		
		private void DeleteListBoxItems()
		{
			// The selected indices are copied first because SelectedIndices changes as items are
			// removed.
			int[] selected = new int[listBox1.SelectedIndices.Count];
			listBox1.SelectedIndices.CopyTo(selected, 0);
			// Removal goes from the highest index down, so the indices still waiting in the array
			// keep pointing at the same items.
			for(int i = selected.Length - 1; i >= 0; i--)

			{
				// For example, with items 1 and 3 selected, 3 is removed first and 1 still names
				// the same entry. Removing 1 first would shift the old item 3 down to index 2.
				int index = selected[i];
				// The list and Conversion.FilesToConvert hold the same paths, so each removal
				// happens in both places.
				if(Conversion.FilesToConvert.Contains(listBox1.Items[index].ToString()))
					Conversion.FilesToConvert.Remove(listBox1.Items[index].ToString());
				
				listBox1.Items.RemoveAt(index);
			}
		}
		
		private void CheckForPRXFile()
		{
			// If the stored profile no longer exists, it falls back to cbrNTSC.prx in the
			// program's folder.
			if(!File.Exists(Reg.PRXFile))
				Reg.PRXFile = Operations.GetProgramPath(Application.ExecutablePath) + "cbrNTSC.prx";
		}

		private static string GetProgramLocation()
		{
			string progLocation = Application.ExecutablePath;
			// The part after the last directory separator is removed, so "C:\App\conv.exe" becomes
			// "C:\App". The result has no trailing separator, which is why the profile paths below
			// add "\\" themselves.
			int nLastSlashIndex = progLocation.LastIndexOf(Path.DirectorySeparatorChar);
			progLocation = progLocation.Remove(nLastSlashIndex, progLocation.Length - nLastSlashIndex);
			
			return progLocation;
		}
		
		private void SetPriorityChecked()
		{
			// The Set...Checked methods below all follow the same pattern: clear every item in the
			// group, then check the one that matches Reg.
			menuPriorityHighest.Checked = false;
			menuPriorityAboveNormal.Checked = false;
			menuPriorityNormal.Checked = false;
			menuPriorityBelowNormal.Checked = false;
			menuPriorityLowest.Checked = false;
			
			// The five priority items are cleared first, so at most one ends up checked. A stored
			// value matching none of them leaves all five unchecked.
			if(Reg.ProgramPriority == (int)DVR2WMVFE.ProcessPriority.Lowest)
				menuPriorityLowest.Checked = true;
			else if (Reg.ProgramPriority == (int)DVR2WMVFE.ProcessPriority.BelowNormal)
				menuPriorityBelowNormal.Checked = true;
			else if (Reg.ProgramPriority == (int)DVR2WMVFE.ProcessPriority.Normal)
				menuPriorityNormal.Checked = true;
			else if (Reg.ProgramPriority == (int)DVR2WMVFE.ProcessPriority.AboveNormal)
				menuPriorityAboveNormal.Checked = true;
			else if (Reg.ProgramPriority == (int)DVR2WMVFE.ProcessPriority.Highest)
				menuPriorityHighest.Checked = true;						
		}

		private void SetErrorLogChecked()
		{
			// Both items are cleared and exactly one is set again, so Yes and No are never checked
			// together.
			enableLogYes.Checked = false;
			enableLogNo.Checked = false;

			if(Reg.LogEnabled == true)
				enableLogYes.Checked = true;
			else
				enableLogNo.Checked = true;			
		}
		
		private void SetFileNameType()
		{
			titleFormatMenuYes.Checked = false;
			titleFormatMenuNo.Checked = false;
			
			if(Reg.WriteTitleFileName == true)
				titleFormatMenuYes.Checked = true;
			else
				titleFormatMenuNo.Checked = true;				
		}
		
		private void SetReverseTitleChecked()
		{
			reverseTitleYes.Checked = false;
			reverseTitleNo.Checked = false;

			if(Reg.ReverseTitle == true)
				reverseTitleYes.Checked = true;
			else
				reverseTitleNo.Checked = true;				
		}

		private void SetDeleteFileChecked()
		{
			deleteFileMenuYes.Checked = false;
			deleteFileMenuNo.Checked = false;

			if(Reg.DeleteFile == true)
				deleteFileMenuYes.Checked = true;
			else
				deleteFileMenuNo.Checked = true;				
			
		}
		
		private void SetQualityChecked()
		{
			menuHighVBR.Checked = false;
			menuMedVBR.Checked = false;
			menuLowVBR.Checked = false;
			menuHighCBR.Checked = false;
			menuMedCBR.Checked = false;				
			menuLowCBR.Checked = false;
			menuChoosePRXFile.Checked = false;
			
			// Only the file name is compared, so a built-in profile name is recognised in any
			// folder.
			string fileName = Operations.GetFileName(Reg.PRXFile);
		
			// The comparison is exact and case-sensitive. A profile named "CBRNTSC.prx" counts as
			// custom and checks Choose PRX File instead of NTSC CBR.
			if(fileName == "vbrNTSC.prx")
				menuHighVBR.Checked = true;
			else if (fileName == "vbrPAL.prx")
				menuMedVBR.Checked = true;
			else if (fileName == "vbrPPC.prx")
				menuLowVBR.Checked = true;
			else if (fileName == "cbrNTSC.prx")
				menuHighCBR.Checked = true;
			else if (fileName == "cbrPAL.prx")
				menuMedCBR.Checked = true;
			else if (fileName == "cbrPPC.prx")
				menuLowCBR.Checked = true;
			else
				menuChoosePRXFile.Checked = true;
		}
		
		private void SetCCChecked()
		{
			saveCCYes.Checked = false;
			saveCCNo.Checked = false;
			
			if(Reg.WriteCC)
				saveCCYes.Checked = true;
			else
				saveCCNo.Checked = true;
		}
		
		private void Set2Pass()
		{
			twoPassFileYes.Checked = false;
			twoPassFileNo.Checked = false;
			
			if(Reg.TwoPass == true)
				twoPassFileYes.Checked = true;
			else
				twoPassFileNo.Checked = true;
		}
		
		private void SetCompatibilityMode()
		{
			compatibilityModeYes.Checked = false;
			compatibilityModeNo.Checked = false;
			
			if(Reg.CompatibilityMode == true)
				compatibilityModeYes.Checked = true;
			else
				compatibilityModeNo.Checked = true;
		}


		#region EventHandlers		
		private void menuExit_Click(object sender, System.EventArgs e)
		{
			// Ends the message loop that Main started, closing this form.
			Application.Exit();
		}

		private void menuLoad_Click(object sender, System.EventArgs e)
		{
			// Null arguments are passed because the browse handler uses neither argument.
			dvrBrowseButton_Click(null, null);
		}

		#region PriorityEventHandlers
		private void menuPriorityHighest_Click(object sender, System.EventArgs e)
		{
			// Each priority handler stores the enum value as an int, the same form that
			// SetPriorityChecked compares against, then redraws the five check marks.
			Reg.ProgramPriority = (int)DVR2WMVFE.ProcessPriority.Highest;
			SetPriorityChecked();
		}

		private void menuPriorityAboveNormal_Click(object sender, System.EventArgs e)
		{
			Reg.ProgramPriority = (int)DVR2WMVFE.ProcessPriority.AboveNormal;
			SetPriorityChecked();
		}

		private void menuPriorityNormal_Click(object sender, System.EventArgs e)
		{
			Reg.ProgramPriority = (int)DVR2WMVFE.ProcessPriority.Normal;
			SetPriorityChecked();
		}

		private void menuPriorityBelowNormal_Click(object sender, System.EventArgs e)
		{
			Reg.ProgramPriority = (int)DVR2WMVFE.ProcessPriority.BelowNormal;
			SetPriorityChecked();
		}

		private void menuPriorityLowest_Click(object sender, System.EventArgs e)
		{
			Reg.ProgramPriority = (int)DVR2WMVFE.ProcessPriority.Lowest;
			SetPriorityChecked();
		}
		#endregion	
		
		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Conversion By: Sam Porter\nCC Extraction By: Lee Moreno\nCommand Line By: Chris Halden\nUI By: Pat Rowan\n\nVersion: 1.0.0");
		}

		private void openPRXDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The chosen path is stored as it is. SetQualityChecked then checks the matching
			// built-in item, or "Choose PRX File" if none matches.
			Reg.PRXFile = openPRXDialog.FileName;	
			
			SetQualityChecked();
		}
		
		#region CustomFileNames
		private void reverseTitleYes_Click(object sender, System.EventArgs e)
		{
			// The value is stored first and then the Set method is called, so the check marks
			// always come from Reg rather than from which item was clicked.
			Reg.ReverseTitle = true;
			SetReverseTitleChecked();
		}

		private void reverseTitleNo_Click(object sender, System.EventArgs e)
		{
			Reg.ReverseTitle = false;
			SetReverseTitleChecked();
		}
		#endregion
		
		#region AddRemoveFiles
		private void deleteButton_Click(object sender, System.EventArgs e)
		{
			// The Remove button and the context menu's Delete item share DeleteListBoxItems, so
			// both keep the list and FilesToConvert in step.
			DeleteListBoxItems();
		}

		private void listBoxMenuDelete_Click(object sender, System.EventArgs e)
		{
			DeleteListBoxItems();
		}

		private void listBoxMenuAdd_Click(object sender, System.EventArgs e)
		{
			// The context menu's Add item opens the same dialog as the Add button, and the
			// dialog's FileOk handler does the adding.
			dvrBrowseButton_Click(null, null);
		}
		#endregion
		
		#region DeleteFile
		private void deleteFileMenuYes_Click(object sender, System.EventArgs e)
		{
			// Only the stored flag and its two check marks change here. Nothing in the current
			// queue is touched.
			Reg.DeleteFile = true;
			SetDeleteFileChecked();
		}

		private void deleteFileMenuNo_Click(object sender, System.EventArgs e)
		{
			Reg.DeleteFile = false;
			SetDeleteFileChecked();
		}
		#endregion

		#region EncodingQuality
		private void menuChoosePRXFile_Click(object sender, System.EventArgs e)
		{
			// The dialog's FileOk handler stores the chosen file, not this method. Cancelling
			// leaves Reg.PRXFile and the check marks unchanged.
			openPRXDialog.Filter = "prx|*.prx|All|*.*";
			openPRXDialog.ShowDialog();
		}

		private void menuHighVBR_Click(object sender, System.EventArgs e)
		{
			// For example, with programLocation "C:\App" this stores "C:\App\vbrNTSC.prx".
			// SetQualityChecked maps that file name back to this item.
			Reg.PRXFile = programLocation + "\\vbrNTSC.prx";
			SetQualityChecked();
		}

		private void menuMedVBR_Click(object sender, System.EventArgs e)
		{
			Reg.PRXFile = programLocation + "\\vbrPAL.prx";	
			SetQualityChecked();
		}

		private void menuLowVBR_Click(object sender, System.EventArgs e)
		{
			Reg.PRXFile = programLocation + "\\vbrPPC.prx";
			SetQualityChecked();
		}

		private void menuHighCBR_Click(object sender, System.EventArgs e)
		{
			Reg.PRXFile = programLocation + "\\cbrNTSC.prx";
			SetQualityChecked();
		}

		private void menuMedCBR_Click(object sender, System.EventArgs e)
		{
			Reg.PRXFile = programLocation + "\\cbrPAL.prx";
			SetQualityChecked();
		}
		
		private void menuLowCBR_Click(object sender, System.EventArgs e)
		{
			Reg.PRXFile = programLocation + "\\cbrPPC.prx";
			SetQualityChecked();
		}
		#endregion
		
		#region SaveCC	
		private void saveCCYes_Click(object sender, System.EventArgs e)
		{
			// WriteCC is stored through Reg and read back by SetCCChecked, the same round trip as
			// the other Yes/No options.
			Reg.WriteCC = true;
			SetCCChecked();
		}

		private void saveCCNo_Click(object sender, System.EventArgs e)
		{
			Reg.WriteCC = false;
			SetCCChecked();
		}
		#endregion
		
		#region CustomFileNames
		private void titleFormatMenuYes_Click(object sender, System.EventArgs e)
		{
			// The title file-name setting uses the same store-then-redraw pattern, with
			// SetFileNameType rebuilding its two check marks.
			Reg.WriteTitleFileName = true;
			SetFileNameType();
		}

		private void titleFormatMenuNo_Click(object sender, System.EventArgs e)
		{
			Reg.WriteTitleFileName = false;
			SetFileNameType();
		}
		#endregion
				
		#region 2pass file
		private void twoPassFileYes_Click(object sender, System.EventArgs e)
		{
			// The two-pass flag is stored in Reg. Set2Pass then checks Yes or No from the stored
			// value.
			Reg.TwoPass = true;
			Set2Pass();
		}

		private void twoPassFileNo_Click(object sender, System.EventArgs e)
		{
			Reg.TwoPass = false;
			Set2Pass();
		}
		#endregion
		
		#region compatibilityMode
		private void compatibilityModeYes_Click(object sender, System.EventArgs e)
		{
			// The compatibility flag is stored in Reg, and SetCompatibilityMode redraws its pair
			// of items from it.
			Reg.CompatibilityMode = true;
			SetCompatibilityMode();
		}

		private void compatibilityModeNo_Click(object sender, System.EventArgs e)
		{
			Reg.CompatibilityMode = false;
			SetCompatibilityMode();
		}
		#endregion
		
		private void outputDirectory_Click(object sender, System.EventArgs e)
		{
			// The picker is shown modally, and CancelClicked is read after ShowDialog returns. For
			// example, picking C:\Videos stores C:\Videos\ as SavePath, and a cancelled picker
			// keeps the old path.
			DirPicker.frmDirPicker dirPicker = new DirPicker.frmDirPicker();
			dirPicker.Description = "Select a folder.";
			dirPicker.ShowDialog();
			// The path is saved only on OK. A backslash is appended so a file name can be added
			// straight onto it.
			if(!dirPicker.CancelClicked)
				Reg.SavePath = dirPicker.CurrentPath + "\\";
		}
		
		#region Log
		private void enableLogYes_Click(object sender, System.EventArgs e)
		{
			// LogEnabled is written through Reg and read back by SetErrorLogChecked to redraw the
			// two items.
			Reg.LogEnabled = true;
			SetErrorLogChecked();
		}
		
		private void enableLogNo_Click(object sender, System.EventArgs e)
		{
			Reg.LogEnabled = false;
			SetErrorLogChecked();
		}
		#endregion
		private void menuVideoDecoder_Click(object sender, System.EventArgs e)
		{
			// The chooser opens without blocking, so the main window stays usable while it is
			// open.
			DVRConvert2002.VideoChooser chooser = new DVRConvert2002.VideoChooser();
			chooser.Show();
		}

		private void menuAudioDecoder_Click(object sender, System.EventArgs e)
		{
			// Uses the same non-blocking pattern as the video chooser. Each click creates and
			// shows a new chooser window.
			DVRConvert2002.AudioChooser chooser = new DVRConvert2002.AudioChooser();
			chooser.Show();
		}
		#endregion			
	}
}
