namespace LeitorBiometricoCore
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.txtLog = new System.Windows.Forms.TextBox();
            this.BtnFechar = new System.Windows.Forms.Button();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripConectado = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuFechar = new System.Windows.Forms.ToolStripMenuItem();
            this.VerificaLeitor = new System.Windows.Forms.Timer(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.textMensagemPrincipal = new System.Windows.Forms.TextBox();
            this.BtnSalvarEFechar = new System.Windows.Forms.Button();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtLog
            // 
            this.txtLog.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtLog.Location = new System.Drawing.Point(10, 41);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(310, 265);
            this.txtLog.TabIndex = 0;
            // 
            // BtnFechar
            // 
            this.BtnFechar.BackColor = System.Drawing.Color.Transparent;
            this.BtnFechar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.BtnFechar.FlatAppearance.BorderSize = 0;
            this.BtnFechar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnFechar.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.BtnFechar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BtnFechar.Location = new System.Drawing.Point(186, 3);
            this.BtnFechar.Name = "BtnFechar";
            this.BtnFechar.Size = new System.Drawing.Size(94, 34);
            this.BtnFechar.TabIndex = 2;
            this.BtnFechar.Text = "FECHAR";
            this.BtnFechar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BtnFechar.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.BtnFechar.UseVisualStyleBackColor = false;
            this.BtnFechar.Click += new System.EventHandler(this.BtnFechar_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripConectado,
            this.toolStripMenuConfig,
            this.toolStripSeparator1,
            this.toolStripMenuFechar});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(209, 76);
            this.contextMenuStrip1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            this.contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip1_ItemClicked);
            // 
            // toolStripConectado
            // 
            this.toolStripConectado.Name = "toolStripConectado";
            this.toolStripConectado.Size = new System.Drawing.Size(208, 22);
            this.toolStripConectado.Text = "toolStripMenuConectado";
            // 
            // toolStripMenuConfig
            // 
            this.toolStripMenuConfig.Name = "toolStripMenuConfig";
            this.toolStripMenuConfig.Size = new System.Drawing.Size(208, 22);
            this.toolStripMenuConfig.Text = "Configurações";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(205, 6);
            // 
            // toolStripMenuFechar
            // 
            this.toolStripMenuFechar.Name = "toolStripMenuFechar";
            this.toolStripMenuFechar.Size = new System.Drawing.Size(208, 22);
            this.toolStripMenuFechar.Text = "Fechar";
            // 
            // VerificaLeitor
            // 
            this.VerificaLeitor.Enabled = true;
            this.VerificaLeitor.Interval = 5000;
            this.VerificaLeitor.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Location = new System.Drawing.Point(326, 41);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(260, 300);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.LightGray;
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(600, 360);
            this.panel1.TabIndex = 4;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.textMensagemPrincipal);
            this.panel2.Controls.Add(this.BtnSalvarEFechar);
            this.panel2.Controls.Add(this.BtnFechar);
            this.panel2.Controls.Add(this.txtLog);
            this.panel2.Controls.Add(this.pictureBox1);
            this.panel2.Location = new System.Drawing.Point(2, 2);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(596, 356);
            this.panel2.TabIndex = 0;
            // 
            // textMensagemPrincipal
            // 
            this.textMensagemPrincipal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textMensagemPrincipal.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.textMensagemPrincipal.Location = new System.Drawing.Point(10, 319);
            this.textMensagemPrincipal.Name = "textMensagemPrincipal";
            this.textMensagemPrincipal.Size = new System.Drawing.Size(310, 22);
            this.textMensagemPrincipal.TabIndex = 5;
            this.textMensagemPrincipal.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // BtnSalvarEFechar
            // 
            this.BtnSalvarEFechar.BackColor = System.Drawing.Color.Transparent;
            this.BtnSalvarEFechar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.BtnSalvarEFechar.FlatAppearance.BorderSize = 0;
            this.BtnSalvarEFechar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnSalvarEFechar.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.BtnSalvarEFechar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BtnSalvarEFechar.Location = new System.Drawing.Point(10, 3);
            this.BtnSalvarEFechar.Name = "BtnSalvarEFechar";
            this.BtnSalvarEFechar.Size = new System.Drawing.Size(151, 34);
            this.BtnSalvarEFechar.TabIndex = 4;
            this.BtnSalvarEFechar.Text = "SALVAR E FECHAR";
            this.BtnSalvarEFechar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BtnSalvarEFechar.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.BtnSalvarEFechar.UseVisualStyleBackColor = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(600, 360);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Button BtnFechar;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.Timer VerificaLeitor;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuConfig;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripConectado;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuFechar;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button BtnSalvarEFechar;
        private System.Windows.Forms.TextBox textMensagemPrincipal;
    }
}
