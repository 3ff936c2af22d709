/*
 * Builds the splash window entirely in InitializeComponent when it is constructed; Dispose
 * releases the components container only when it is non-null, then disposes the base form.
 */
using System.Windows.Forms;


namespace EgBoot
{
    /// <summary>
    /// Borderless, topmost splash that centres the resource image and never appears in the taskbar.
    /// </summary>
    public class EgCoreSplash : Form
    {
        private System.ComponentModel.IContainer components;
        public EgCoreSplash()
        {
            InitializeComponent();
        }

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
            this.SuspendLayout();
            // 
            // EgCoreSplash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::EgBoot.Properties.Resources.splash;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(795, 210);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "EgCoreSplash";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EgCoreSplash";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
    }
}
