namespace ServerTcp
{
    partial class SeverForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.StartListenButton = new System.Windows.Forms.Button();
            this.PortTextBox = new System.Windows.Forms.TextBox();
            this.HostStateRichTextBox = new System.Windows.Forms.RichTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.CommunicateMessgeRichTextBox = new System.Windows.Forms.RichTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SendRichTextBox = new System.Windows.Forms.RichTextBox();
            this.SendButton = new System.Windows.Forms.Button();
            this.StopListenButton = new System.Windows.Forms.Button();
            this.font_btn = new System.Windows.Forms.Button();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.color_btn = new System.Windows.Forms.Button();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
            this.serverStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(35, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "端口号";
            // 
            // StartListenButton
            // 
            this.StartListenButton.Location = new System.Drawing.Point(298, 26);
            this.StartListenButton.Name = "StartListenButton";
            this.StartListenButton.Size = new System.Drawing.Size(89, 34);
            this.StartListenButton.TabIndex = 1;
            this.StartListenButton.Text = "开始监听";
            this.StartListenButton.UseVisualStyleBackColor = true;
            this.StartListenButton.Click += new System.EventHandler(this.StartListenButton_Click);
            // 
            // PortTextBox
            // 
            this.PortTextBox.Location = new System.Drawing.Point(82, 28);
            this.PortTextBox.Name = "PortTextBox";
            this.PortTextBox.Size = new System.Drawing.Size(163, 21);
            this.PortTextBox.TabIndex = 2;
            this.PortTextBox.Text = "8080";
            // 
            // HostStateRichTextBox
            // 
            this.HostStateRichTextBox.Location = new System.Drawing.Point(371, 91);
            this.HostStateRichTextBox.Name = "HostStateRichTextBox";
            this.HostStateRichTextBox.Size = new System.Drawing.Size(191, 230);
            this.HostStateRichTextBox.TabIndex = 3;
            this.HostStateRichTextBox.Text = "";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(369, 76);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 4;
            this.label2.Text = "主机状态";
            // 
            // CommunicateMessgeRichTextBox
            // 
            this.CommunicateMessgeRichTextBox.Location = new System.Drawing.Point(37, 91);
            this.CommunicateMessgeRichTextBox.Name = "CommunicateMessgeRichTextBox";
            this.CommunicateMessgeRichTextBox.Size = new System.Drawing.Size(305, 230);
            this.CommunicateMessgeRichTextBox.TabIndex = 5;
            this.CommunicateMessgeRichTextBox.Text = "";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(35, 76);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 6;
            this.label3.Text = "通话信息";
            // 
            // SendRichTextBox
            // 
            this.SendRichTextBox.Location = new System.Drawing.Point(37, 353);
            this.SendRichTextBox.Name = "SendRichTextBox";
            this.SendRichTextBox.Size = new System.Drawing.Size(525, 123);
            this.SendRichTextBox.TabIndex = 7;
            this.SendRichTextBox.Text = "";
            // 
            // SendButton
            // 
            this.SendButton.Location = new System.Drawing.Point(230, 494);
            this.SendButton.Name = "SendButton";
            this.SendButton.Size = new System.Drawing.Size(143, 45);
            this.SendButton.TabIndex = 8;
            this.SendButton.Text = "发送信息";
            this.SendButton.UseVisualStyleBackColor = true;
            this.SendButton.Click += new System.EventHandler(this.SendButton_Click);
            // 
            // StopListenButton
            // 
            this.StopListenButton.Location = new System.Drawing.Point(450, 28);
            this.StopListenButton.Name = "StopListenButton";
            this.StopListenButton.Size = new System.Drawing.Size(84, 32);
            this.StopListenButton.TabIndex = 9;
            this.StopListenButton.Text = "停止监听";
            this.StopListenButton.UseVisualStyleBackColor = true;
            this.StopListenButton.Click += new System.EventHandler(this.StopListenButton_Click);
            // 
            // font_btn
            // 
            this.font_btn.Location = new System.Drawing.Point(37, 327);
            this.font_btn.Name = "font_btn";
            this.font_btn.Size = new System.Drawing.Size(75, 23);
            this.font_btn.TabIndex = 10;
            this.font_btn.Text = "字体";
            this.font_btn.UseVisualStyleBackColor = true;
            this.font_btn.Click += new System.EventHandler(this.font_btn_Click);
            // 
            // color_btn
            // 
            this.color_btn.Location = new System.Drawing.Point(128, 327);
            this.color_btn.Name = "color_btn";
            this.color_btn.Size = new System.Drawing.Size(75, 23);
            this.color_btn.TabIndex = 11;
            this.color_btn.Text = "颜色";
            this.color_btn.UseVisualStyleBackColor = true;
            this.color_btn.Click += new System.EventHandler(this.color_btn_Click);
            // 
            // serverStatus
            // 
            this.serverStatus.AutoSize = true;
            this.serverStatus.Location = new System.Drawing.Point(219, 332);
            this.serverStatus.Name = "serverStatus";
            this.serverStatus.Size = new System.Drawing.Size(0, 12);
            this.serverStatus.TabIndex = 12;
            // 
            // SeverForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(605, 583);
            this.Controls.Add(this.serverStatus);
            this.Controls.Add(this.color_btn);
            this.Controls.Add(this.font_btn);
            this.Controls.Add(this.StopListenButton);
            this.Controls.Add(this.SendButton);
            this.Controls.Add(this.SendRichTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.CommunicateMessgeRichTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.HostStateRichTextBox);
            this.Controls.Add(this.PortTextBox);
            this.Controls.Add(this.StartListenButton);
            this.Controls.Add(this.label1);
            this.Name = "SeverForm";
            this.Text = "Server";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
