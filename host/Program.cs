/*
 * Starts the application as a maximized MDI container titled ERP. Before any form is built, it
 * points the database helper at the configured file in the startup folder and sets the current
 * user from app settings. When the container loads, it opens the master plan form as a maximized
 * MDI child.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Torvoza.Common;
using Torvoza.Eip;
using Torvoza.Fgs.Agent;

namespace MasterPlanHost
{
    /// <summary>
    /// 示例主程序：代替ERP主程序打开主生产计划单
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            DbHelper.DatabaseFile = Path.Combine(Application.StartupPath, ConfigurationManager.AppSettings["DatabaseFile"]);
            GlobalObject.UserID = ConfigurationManager.AppSettings["UserID"];
            Application.EnableVisualStyles();
            Form main = new Form();
            main.IsMdiContainer = true;
            main.Text = "ERP";
            main.Size = new System.Drawing.Size(1024, 700);
            main.WindowState = FormWindowState.Maximized;
            main.Load += delegate
            {
                // The first command-line argument, when present, goes to the form's one-argument
                // constructor; without arguments the parameterless constructor is used.
                MasterPlanForm form = args.Length > 0 ? new MasterPlanForm(args[0]) : new MasterPlanForm();
                form.MdiParent = main;
                form.WindowState = FormWindowState.Maximized;
                form.Show();
            };
            Application.Run(main);
        }
    }
}
