using System;

namespace ReaderConfig
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.saveBtn = new System.Windows.Forms.Button();
            this.getConfigBtn = new System.Windows.Forms.Button();
            this.closeBtn = new System.Windows.Forms.Button();
            this.openBtn = new System.Windows.Forms.Button();
            this.m_cobComBaudrate = new System.Windows.Forms.ComboBox();
            this.m_cobComPort = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button3 = new System.Windows.Forms.Button();
            this.logTxt = new System.Windows.Forms.RichTextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.outSuffixTxt = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.outOrderTxt = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.outFormatTxt = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.langGP = new System.Windows.Forms.GroupBox();
            this.enRABtn = new System.Windows.Forms.RadioButton();
            this.cnRABtn = new System.Windows.Forms.RadioButton();
            this.sohLabel = new System.Windows.Forms.Label();
            this.sohTxt = new System.Windows.Forms.TextBox();
            this.eofLabel = new System.Windows.Forms.Label();
            this.eofTxt = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.langGP.SuspendLayout();
            this.SuspendLayout();
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.saveBtn);
            this.groupBox1.Controls.Add(this.getConfigBtn);
            this.groupBox1.Controls.Add(this.closeBtn);
            this.groupBox1.Controls.Add(this.openBtn);
            this.groupBox1.Controls.Add(this.m_cobComBaudrate);
            this.groupBox1.Controls.Add(this.m_cobComPort);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(24, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(332, 105);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "串口设置";
            // 
            // saveBtn
            // 
            this.saveBtn.Location = new System.Drawing.Point(247, 64);
            this.saveBtn.Name = "saveBtn";
            this.saveBtn.Size = new System.Drawing.Size(78, 23);
            this.saveBtn.TabIndex = 16;
            this.saveBtn.Text = "保存配置";
            this.saveBtn.UseVisualStyleBackColor = true;
            this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // getConfigBtn
            // 
            this.getConfigBtn.Location = new System.Drawing.Point(247, 29);
            this.getConfigBtn.Name = "getConfigBtn";
            this.getConfigBtn.Size = new System.Drawing.Size(78, 23);
            this.getConfigBtn.TabIndex = 15;
            this.getConfigBtn.Text = "获取配置";
            this.getConfigBtn.UseVisualStyleBackColor = true;
            this.getConfigBtn.Click += new System.EventHandler(this.getConfigBtn_Click);
            // 
            // closeBtn
            // 
            this.closeBtn.Location = new System.Drawing.Point(166, 64);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(75, 23);
            this.closeBtn.TabIndex = 14;
            this.closeBtn.Text = "关闭";
            this.closeBtn.UseVisualStyleBackColor = true;
            this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // openBtn
            // 
            this.openBtn.Location = new System.Drawing.Point(166, 30);
            this.openBtn.Name = "openBtn";
            this.openBtn.Size = new System.Drawing.Size(75, 23);
            this.openBtn.TabIndex = 13;
            this.openBtn.Text = "打开";
            this.openBtn.UseVisualStyleBackColor = true;
            this.openBtn.Click += new System.EventHandler(this.openBtn_Click);
            // 
            // m_cobComBaudrate
            // 
            this.m_cobComBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cobComBaudrate.FormattingEnabled = true;
            this.m_cobComBaudrate.Location = new System.Drawing.Point(95, 64);
            this.m_cobComBaudrate.Name = "m_cobComBaudrate";
            this.m_cobComBaudrate.Size = new System.Drawing.Size(65, 20);
            this.m_cobComBaudrate.TabIndex = 12;
            // 
            // m_cobComPort
            // 
            this.m_cobComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cobComPort.FormattingEnabled = true;
            this.m_cobComPort.Location = new System.Drawing.Point(95, 32);
            this.m_cobComPort.Name = "m_cobComPort";
            this.m_cobComPort.Size = new System.Drawing.Size(65, 20);
            this.m_cobComPort.TabIndex = 11;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(71, 12);
            this.label2.TabIndex = 10;
            this.label2.Text = "波特率选择:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 12);
            this.label1.TabIndex = 9;
            this.label1.Text = "通讯端口号:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.button3);
            this.groupBox2.Controls.Add(this.logTxt);
            this.groupBox2.Location = new System.Drawing.Point(471, 13);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(326, 434);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "打印输出";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(7, 403);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 1;
            this.button3.Text = "清空";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // logTxt
            // 
            this.logTxt.Location = new System.Drawing.Point(7, 21);
            this.logTxt.Name = "logTxt";
            this.logTxt.Size = new System.Drawing.Size(313, 375);
            this.logTxt.TabIndex = 0;
            this.logTxt.Text = "";
            this.logTxt.TextChanged += new System.EventHandler(this.logTxt_TextChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.eofTxt);
            this.groupBox3.Controls.Add(this.eofLabel);
            this.groupBox3.Controls.Add(this.sohTxt);
            this.groupBox3.Controls.Add(this.sohLabel);
            this.groupBox3.Controls.Add(this.outSuffixTxt);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.outOrderTxt);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.outFormatTxt);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Location = new System.Drawing.Point(24, 125);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(441, 322);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "卡号输出格式";
            //
            // sohLabel
            //
            this.sohLabel.AutoSize = true;
            this.sohLabel.Location = new System.Drawing.Point(22, 165);
            this.sohLabel.Name = "sohLabel";
            this.sohLabel.Size = new System.Drawing.Size(59, 12);
            this.sohLabel.TabIndex = 8;
            this.sohLabel.Text = "前缀SOH：";
            //
            // sohTxt
            //
            this.sohTxt.Location = new System.Drawing.Point(95, 162);
            this.sohTxt.MaxLength = 10;
            this.sohTxt.Name = "sohTxt";
            this.sohTxt.Size = new System.Drawing.Size(229, 21);
            this.sohTxt.TabIndex = 9;
            //
            // eofLabel
            //
            this.eofLabel.AutoSize = true;
            this.eofLabel.Location = new System.Drawing.Point(20, 193);
            this.eofLabel.Name = "eofLabel";
            this.eofLabel.Size = new System.Drawing.Size(59, 12);
            this.eofLabel.TabIndex = 10;
            this.eofLabel.Text = "后缀EOF：";
            //
            // eofTxt
            //
            this.eofTxt.Location = new System.Drawing.Point(95, 190);
            this.eofTxt.MaxLength = 10;
            this.eofTxt.Name = "eofTxt";
            this.eofTxt.Size = new System.Drawing.Size(230, 21);
            this.eofTxt.TabIndex = 11;
            // 
            // langGP
            // 
            this.langGP.Controls.Add(this.enRABtn);
            this.langGP.Controls.Add(this.cnRABtn);
            this.langGP.Location = new System.Drawing.Point(364, 13);
            this.langGP.Name = "langGP";
            this.langGP.Size = new System.Drawing.Size(101, 105);
            this.langGP.TabIndex = 3;
            this.langGP.TabStop = false;
            this.langGP.Text = "语言设置";
            // 
            // enRABtn
            // 
            this.enRABtn.AutoSize = true;
            this.enRABtn.Checked = true;
            this.enRABtn.Location = new System.Drawing.Point(24, 64);
            this.enRABtn.Name = "enRABtn";
            this.enRABtn.Size = new System.Drawing.Size(65, 16);
            this.enRABtn.TabIndex = 1;
            this.enRABtn.TabStop = true;
            this.enRABtn.Text = "English";
            this.enRABtn.UseVisualStyleBackColor = true;
            this.enRABtn.CheckedChanged += new System.EventHandler(this.enRABtn_CheckedChanged);
            // 
            // cnRABtn
            // 
            this.cnRABtn.AutoSize = true;
            this.cnRABtn.Location = new System.Drawing.Point(24, 33);
            this.cnRABtn.Name = "cnRABtn";
            this.cnRABtn.Size = new System.Drawing.Size(47, 16);
            this.cnRABtn.TabIndex = 0;
            this.cnRABtn.Text = "中文";
            this.cnRABtn.UseVisualStyleBackColor = true;
            this.cnRABtn.CheckedChanged += new System.EventHandler(this.cnRABtn_CheckedChanged);
            //
            // outSuffixTxt
            //
            this.outSuffixTxt.FormattingEnabled = true;
            this.outSuffixTxt.Location = new System.Drawing.Point(95, 125);
            this.outSuffixTxt.Name = "outSuffixTxt";
            this.outSuffixTxt.Size = new System.Drawing.Size(230, 20);
            this.outSuffixTxt.TabIndex = 7;
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(22, 128);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 12);
            this.label6.TabIndex = 6;
            this.label6.Text = "输出后缀：";
            //
            // outOrderTxt
            //
            this.outOrderTxt.FormattingEnabled = true;
            this.outOrderTxt.Location = new System.Drawing.Point(95, 94);
            this.outOrderTxt.Name = "outOrderTxt";
            this.outOrderTxt.Size = new System.Drawing.Size(230, 20);
            this.outOrderTxt.TabIndex = 5;
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(22, 97);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 12);
            this.label5.TabIndex = 4;
            this.label5.Text = "输出顺序：";
            //
            // outFormatTxt
            //
            this.outFormatTxt.FormattingEnabled = true;
            this.outFormatTxt.Location = new System.Drawing.Point(95, 64);
            this.outFormatTxt.Name = "outFormatTxt";
            this.outFormatTxt.Size = new System.Drawing.Size(230, 20);
            this.outFormatTxt.TabIndex = 3;
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(22, 67);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 2;
            this.label4.Text = "输出格式：";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(806, 450);
            this.Controls.Add(this.langGP);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Reader Config";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.langGP.ResumeLayout(false);
            this.langGP.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox m_cobComBaudrate;
        private System.Windows.Forms.ComboBox m_cobComPort;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button closeBtn;
        private System.Windows.Forms.Button openBtn;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.RichTextBox logTxt;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox outSuffixTxt;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox outOrderTxt;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox outFormatTxt;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button saveBtn;
        private System.Windows.Forms.Button getConfigBtn;
        private System.Windows.Forms.GroupBox langGP;
        private System.Windows.Forms.RadioButton enRABtn;
        private System.Windows.Forms.RadioButton cnRABtn;
        private System.Windows.Forms.TextBox eofTxt;
        private System.Windows.Forms.Label eofLabel;
        private System.Windows.Forms.TextBox sohTxt;
        private System.Windows.Forms.Label sohLabel;
    }
}
