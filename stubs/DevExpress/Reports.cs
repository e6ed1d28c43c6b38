// Stand-in for the DevExpress report engine (XtraReports), a renderer that is not rebuilt.
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        private string file;
        private string layout;
        public object DataSource { get; set; }
        public void LoadLayout(string file) { this.layout = File.ReadAllText(this.file = file); }
        /// <summary>各表一个表格，标题取模板的DisplayName</summary>
        public void ShowPreviewDialog()
        {
            // The loaded layout is never rendered. The real XtraReport prints its bands and
            // controls, while this preview only lists each table's raw rows.
            Form f = new Form();
            f.Text = Regex.Match(this.layout, "DisplayName=\"([^\"]*)").Groups[1].Value;
            f.Size = new System.Drawing.Size(800, 600);
            f.AutoScroll = true;
            foreach (DataTable t in ((DataSet)this.DataSource).Tables)
            {
                DataGridView g = new DataGridView();
                g.Dock = DockStyle.Top;
                g.ReadOnly = true;
                g.AllowUserToAddRows = false;
                g.DataSource = t;
                f.Controls.Add(g);
                g.BringToFront();
            }
            f.ShowDialog();
        }
        /// <summary>模板文本，保存时写回文件</summary>
        public void ShowDesignerDialog()
        {
            Form f = new Form();
            f.Text = this.file;
            f.Size = new System.Drawing.Size(800, 600);
            TextBox text = new TextBox();
            text.Multiline = true;
            text.Dock = DockStyle.Fill;
            text.Text = this.layout;
            Button save = new Button();
            save.Text = "保存";
            save.Dock = DockStyle.Bottom;
            save.Click += delegate { File.WriteAllText(this.file, text.Text); };
            f.Controls.Add(text);
            f.Controls.Add(save);
            f.ShowDialog();
        }
    }
}
