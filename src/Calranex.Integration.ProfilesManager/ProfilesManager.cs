/*
 * Provides a console-hosted dialog that shows a WPF profiles view beneath a header image. The
 * constructor lays out the controls and initializes the shared logger. The console then calls
 * Initialize, which hands the connection to ExecutionContextData, reads the resource's ID and name
 * from the property manager, and binds a ProfileManagerViewModel built from that ID. The view
 * model's close request calls the form's Close, which goes through the exit confirmation in the
 * FormClosing handler.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ConfigurationManagement.AdminConsole;
using Calranex.Integration.ProfilesManager.ViewModel;
using Calranex.Integration.Common;
using System.IO;

using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
namespace Calranex.Integration.ProfilesManager
{
    public class ProfilesManager : SmsCustomDialog
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private View.ProfilesManagerView profilesManagerView1;

        /// <summary>
        /// Called by the console after construction. ResourceID must be set before SetDataContext,
        /// because the view model receives the ID when it is constructed.
        /// </summary>
        public override bool Initialize(Assembly assembly, SmsFormData propertySheet, SmsPageData pageData)
        {
            //Sets the connection to SCCM
            Calranex.Integration.ProfileManager.Model.ExecutionContextData.Instance.SetConnectionManager((WqlConnectionManager)pageData.ConnectionManager);
            // The property manager holds the selected object's values; its Name is used only in
            // the launch log entry.
            IResultObject resultObj = pageData.PropertyManager;
            ResourceID = resultObj["ResourceID"].StringValue;  
            string collectionName = resultObj["Name"].StringValue;

            GARVILIAApplicationLogger.Instance.LogInfo("Profile Manager launched from System context.", collectionName);

            SetDataContext();       
            return base.Initialize(assembly, propertySheet, pageData);
        }

        public ProfilesManager()
        {
            InitializeComponent();
            string dllPath = new FileInfo(Application.ExecutablePath).DirectoryName;
            // With the executable in a folder X\bin, this resolves to
            // X\XmlStorage\Extensions\Calranex\IMC\Calranex.Integration.ProfilesManager.dll.config.
            // The .. segment stays in the string and is resolved when the file is opened.
            string path = Path.Combine(dllPath, "..", "XmlStorage", "Extensions", "Calranex", "IMC", "Calranex.Integration.ProfilesManager.dll.config");
            // This is the common log file. Which is also used in other UI Apps. i.e.,Server Config Utility
            GARVILIAApplicationLogger.IntializeLogger(path);

            GARVILIAApplicationLogger.Instance.LogInfo("#############################################"); 
            GARVILIAApplicationLogger.Instance.LogInfo("    Starting the Profiles Manager Utility");
            GARVILIAApplicationLogger.Instance.LogInfo("#############################################"); 
        }

        private void SetDataContext()
        {
            ProfileManagerViewModel viewModel = new ProfileManagerViewModel(ResourceID);
            this.profilesManagerView1.DataContext = viewModel;
            // Subscribing Close means a close request from the view still passes through
            // ProfilesManager_FormClosing, so the user is asked to confirm.
            viewModel.CloseButtonHandler += Close;
        }

        public string ResourceID { get; set; }
        

        private void ProfilesManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (MessageBox.Show(Properties.Resources.AreYouSureWantToExit, 
                Properties.Resources.CalranexUCSProfilesManagerHeader, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                // Cancelling keeps the dialog open; the closing log lines are written only when
                // the user answers Yes.
                e.Cancel = true;
            }
            else
            {
                GARVILIAApplicationLogger.Instance.LogInfo("#############################################"); 
                GARVILIAApplicationLogger.Instance.LogInfo("    Closing the IMC Profile Manager"); 
                GARVILIAApplicationLogger.Instance.LogInfo("#############################################"); 
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.profilesManagerView1 = new Calranex.Integration.ProfilesManager.View.ProfilesManagerView();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Calranex.Integration.ProfilesManager.Properties.Resources.ProfileManagerHeader;
            this.pictureBox1.Location = new System.Drawing.Point(1, 2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(640, 90);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // elementHost1
            // 
            this.elementHost1.Location = new System.Drawing.Point(0, 93);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(641, 545);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.profilesManagerView1;
            // 
            // ProfilesManager
            // 
            this.ClientSize = new System.Drawing.Size(641, 545);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.elementHost1);
            this.Icon = Calranex.Integration.ProfilesManager.Properties.Resources.icon;
            this.Name = "ProfilesManager";
            this.ShowInTaskbar=  true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProfilesManager_FormClosing);
            this.Text = Calranex.Integration.ProfilesManager.Properties.Resources.CalranexUCSProfilesManagerHeader;
            this.Title = Calranex.Integration.ProfilesManager.Properties.Resources.CalranexUCSProfilesManagerHeader;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
