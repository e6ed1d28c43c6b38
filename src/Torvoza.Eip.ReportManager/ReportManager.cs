/*
 * Manages print templates per module. A grid lists each template name and its file. New copies a
 * default layout into a module folder under PrintSchema and records it in PrintTemplate, Delete
 * removes both the file and the record, and Design opens the selected layout in the designer with
 * DesignDataSource1 as its data. SizeManager loads a layout file into a new report bound to the
 * given dataset and shows a preview or the designer.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using Torvoza.Core;
using Torvoza.Fgs.Agent;

namespace Torvoza.Eip.ReportManager
{
    /// <summary>打印模板管理：模块的模板列表，新增（复制默认模板）、删除、设计</summary>
    public class ModuleBillPrintManageForm : Form
    {
        /// <summary>
        /// Stored template file names are relative to this folder under the startup path.
        /// </summary>
        private static readonly string Dir = Path.Combine(Application.StartupPath, "PrintSchema");
        private DataGridView grid = new DataGridView();
        public string ModuleID { get; set; }
        public DataSet DesignDataSource1 { get; set; }

        public ModuleBillPrintManageForm()
        {
            this.Text = "打印模板管理";
            this.grid.Dock = DockStyle.Fill;
            this.grid.ReadOnly = true;
            this.grid.AllowUserToAddRows = false;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 32;
            this.AddButton(buttons, "新增", this.AddTemplate);
            this.AddButton(buttons, "删除", this.DeleteTemplate);
            // Does nothing when no row is selected.
            this.AddButton(buttons, "设计", delegate { if (this.grid.CurrentRow != null) SizeManager.DesignReport(this.FilePath(), this.DesignDataSource1); });
            this.Controls.Add(this.grid);
            this.Controls.Add(buttons);
            // Filling on Load lets callers set ModuleID after construction.
            this.Load += delegate { this.FillTemplates(); };
        }

        private void AddButton(Control panel, string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.Click += click;
            panel.Controls.Add(b);
        }

        private void FillTemplates()
        {
            this.grid.DataSource = BusinessCommon.GetTemplateData(this.ModuleID);
            // The first column is shown as the template name and the second as the relative file,
            // which FilePath reads.
            this.grid.Columns[0].HeaderText = "模板名称";
            this.grid.Columns[1].HeaderText = "文件";
        }

        private string FilePath() { return Path.Combine(Dir, this.grid.CurrentRow.Cells[1].Value.ToString()); }

        private void AddTemplate(object sender, EventArgs e)
        {
            Form input = new Form();
            input.Text = "模板名称";
            TextBox name = new TextBox();
            name.Dock = DockStyle.Top;
            Button ok = new Button();
            ok.Text = "确定";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            input.Controls.Add(name);
            input.Controls.Add(ok);
            input.AcceptButton = ok;
            // Closing the dialog without OK gives an empty name, so nothing is created.
            string text = input.ShowDialog(this) == DialogResult.OK ? name.Text.Trim() : "";
            // Mapping backslashes and then taking only the file name keeps the last segment. For
            // example, module M01 with the name Sales\Spring gives M01\Spring.repx, while the full
            // text is stored as the template name.
            string file = Path.Combine(this.ModuleID, Path.GetFileName(text.Replace('\\', Path.DirectorySeparatorChar)) + ".repx");
            // An empty name or an existing file returns without a message.
            if (text == "" || File.Exists(Path.Combine(Dir, file)))
                return;
            Directory.CreateDirectory(Path.Combine(Dir, this.ModuleID));
            // A new template starts as a copy of ReportSchema\MasterPlan.repx.
            File.Copy(Path.Combine(Dir, "ReportSchema", "MasterPlan.repx"), Path.Combine(Dir, file));
            DbHelper.Execute("INSERT INTO PrintTemplate (ModuleID, TemplateName, FileName) VALUES (@p0, @p1, @p2)", this.ModuleID, text, file);
            this.FillTemplates();
        }

        private void DeleteTemplate(object sender, EventArgs e)
        {
            if (this.grid.CurrentRow == null || MessageBox.Show("请确认是否删除？", this.Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            // The file is deleted before the record, both found through the same selected row.
            File.Delete(this.FilePath());
            DbHelper.Execute("DELETE FROM PrintTemplate WHERE ModuleID=@p0 AND FileName=@p1", this.ModuleID, this.grid.CurrentRow.Cells[1].Value);
            this.FillTemplates();
        }
    }

    /// <summary>用报表引擎预览和设计模板</summary>
    public static class SizeManager
    {
        public static void Preview(string fileName, DataSet data) { Open(fileName, data).ShowPreviewDialog(); }
        public static void DesignReport(string fileName, DataSet data) { Open(fileName, data).ShowDesignerDialog(); }

        private static XtraReport Open(string fileName, DataSet data)
        {
            XtraReport report = new XtraReport();
            // The layout is loaded before the data source is set, so the dataset given here
            // replaces any data source stored in the file.
            report.LoadLayout(fileName);
            report.DataSource = data;
            return report;
        }
    }
}
