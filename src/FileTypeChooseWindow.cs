/*
 * A dialog that lets the user pick one document type from a given list of type codes. The
 * constructor fills a map from code strings to display names. setfileTypeArray must be called
 * before the window is shown; it rebuilds the controls and adds one radio button per code, with
 * the first one preselected. OK turns the checked button's text back into its code in
 * SelectedFileType, copies the checkbox state into DisableOthers, and closes the window, so the
 * caller reads both fields after the dialog ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SYDATO.Import.Common
{
    public class FileTypeChooseWindow : Form
    {
        private string[] filetypes;
        private Dictionary<string, string> _FileType;
        /// <summary>
        /// Creates the map on first use, so the constructor can fill it without a separate
        /// initialization step.
        /// </summary>
        private Dictionary<string, string> m_FileType
        {
            get
            {
                if (_FileType == null)
                {
                    _FileType = new Dictionary<string, string>();
                }
                return _FileType;
            }
        }
        public string SelectedFileType = "";
        public bool DisableOthers = false;
        public FileTypeChooseWindow()
        {
            // Keys are code strings, not numbers, and not every number in the range has an entry;
            // any code passed to setfileTypeArray must be one of these keys.
            m_FileType.Add("1","CAXA电子图板");
            m_FileType.Add("2", "CAXA工艺图表");
            m_FileType.Add("3", "AutoCAD");
            m_FileType.Add("4", "CAXA实体设计");
            m_FileType.Add("5", "SolidWorks");
            m_FileType.Add("6", "Pro/E");
            m_FileType.Add("7", "开目CAD");
            m_FileType.Add("8", "Excel");
            m_FileType.Add("9", "Word");
            m_FileType.Add("10", "PDF");
            m_FileType.Add("11", "SolidEdge");
            m_FileType.Add("13", "英泰CAD");
            m_FileType.Add("14", "PowerPoint");
            m_FileType.Add("15", "Wps Excel");
            m_FileType.Add("16", "AutoDesk Inventor");
            m_FileType.Add("19", "文本文件");
            m_FileType.Add("20", "UG");
            m_FileType.Add("21", "Protel");
            m_FileType.Add("22", "JPEG");
            m_FileType.Add("1014", "CATIA");
        }

        /// <summary>
        /// fileTypeArray must be non-empty and hold only known codes. An unknown code throws
        /// KeyNotFoundException in InitialFileType, and an empty array leaves no button for the
        /// preselection to check.
        /// </summary>
        public void setfileTypeArray(string[] fileTypeArray)
        {
            this.filetypes = fileTypeArray;

            // The window is kept and shown again for every file, so the last file's controls go.
            this.Controls.Clear();
            InitializeComponent();
            InitialFileType();
        }
        /// <summary>
        /// 单选按钮的Click事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxClick(object sender, EventArgs e)
        {
            foreach (Control ck in groupBox1.Controls)    //循环所有单选按钮控件
            {
                if ((ck is RadioButton) && ((ck as RadioButton).Checked))
                {
                    // Display names are unique, so the reverse lookup by text finds exactly one
                    // code; text with no match would yield the default pair, whose Key is null.
                    this.SelectedFileType = m_FileType.Where(T => T.Value == (ck as RadioButton).Text).FirstOrDefault().Key;     //按按钮的Text（即类型名）取类型编号
                }
            }
        }
        /// <summary>
        /// 初始化多文件类型选择窗
        /// </summary>
        private void InitialFileType()
        {
            for (int i = 0; i < this.filetypes.Length; i++)
            {
                RadioButton rdo = new RadioButton();
                rdo.AutoSize = true;
                rdo.Text = m_FileType[this.filetypes[i]];
                rdo.UseVisualStyleBackColor = true;
                rdo.Size = new System.Drawing.Size(95, 16);
                // Buttons are spaced 50 pixels apart from y 20: for example the third code (i = 2)
                // is placed at y 120 inside the group box.
                rdo.Location = new System.Drawing.Point(18, 20 + 50 * i);
                rdo.Click += new System.EventHandler(this.checkBoxClick);

                this.groupBox1.Controls.Add(rdo);
            }
            (this.groupBox1.Controls[0] as RadioButton).Checked = true;
        }

        public int jar;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button button1;
        private void button1_Click(object sender, EventArgs e)
        {
            
            if (checkBox1.Checked)
            {
                DisableOthers = true;
            }
            else
            {
                DisableOthers = false;
            }
            // Every control in the group box is a radio button added by InitialFileType, so the
            // cast below always succeeds.
            foreach (Control ck in groupBox1.Controls)    //循环所有单选按钮控件
            {
                RadioButton rb = ck as RadioButton;
                if (rb.Checked)     //判断单选按钮是否选中
                {
                    this.SelectedFileType = m_FileType.Where(T => T.Value == rb.Text).FirstOrDefault().Key;     //按按钮的Text（即类型名）取类型编号
                }
            }
            // Falls back to the first offered code when the lookup produced nothing.
            if(string.IsNullOrEmpty(this.SelectedFileType))
            {
                this.SelectedFileType = filetypes[0];
            }

            this.Close();
        }
        #region 自动生成代码
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Only components is released here; base.Dispose disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(259, 174);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "文档类型";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(12, 203);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(228, 16);
            this.checkBox1.TabIndex = 1;
            this.checkBox1.Text = "配置文件中屏蔽此后缀的其他文档类型";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(197, 226);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // FileTypeChooseWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.ControlBox = false;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.groupBox1);
            this.Name = "FileTypeChooseWindow";
            this.Text = "选择文档类型";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
#endregion
