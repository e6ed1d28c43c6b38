/*
 * Base class for the form tests. It points DbHelper at a new database file seeded from seed.sql,
 * opens MasterPlanForm, and answers every modal dialog from a WinForms timer, recording each
 * dialog's text in Messages. Tests queue answers before the action that opens a dialog: that
 * action blocks in the dialog's message loop, where the timer still ticks. The database path, user
 * ID and open-form list are shared by all tests, so parallel runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Eip;
using Torvoza.Fgs.Agent;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives the real form on a fresh database; modal dialogs are answered from a timer.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected MasterPlanForm Form;
        protected readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Answers for coming dialogs, used in queue order.
        /// </summary>
        private readonly Queue<Func<Form, DialogResult>> answers = new Queue<Func<Form, DialogResult>>();
        /// <summary>
        /// Dialogs already handled, so a dialog still listed as open at a later tick is not
        /// recorded or answered a second time.
        /// </summary>
        private readonly List<Form> answered = new List<Form>();
        private readonly Timer timer = new Timer();

        protected FormTest()
        {
            // A new file per test keeps each test on its own data.
            DbHelper.DatabaseFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            GlobalObject.UserID = "admin";
            // seed.sql is read from the test assembly's folder.
            Sql(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(FormTest).Assembly.Location), "seed.sql")));
            this.timer.Interval = 50;
            this.timer.Tick += delegate
            {
                // Only visible modal forms not answered yet are taken.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !this.answered.Contains(f)).ToList())
                {
                    this.answered.Add(f);
                    // A form with a private msgbox_text field records that text; any other form
                    // records its caption.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    this.Messages.Add(text == null ? f.Text : (string)text.GetValue(f));
                    // With no queued answer the dialog gets OK.
                    f.DialogResult = (this.answers.Count > 0 ? this.answers.Dequeue() : x => DialogResult.OK)(f);
                }
            };
            this.timer.Start();
        }

        protected static void Sql(string sql, params object[] values) { DbHelper.Execute(sql, values); }
        protected static object Value(string sql, params object[] values) { return DbHelper.Scalar(sql, values); }

        /// <summary>Two bills: MP20261201001 (G001, black S 2 M 3) and MP20261202001 (G002).</summary>
        protected static void SeedBills()
        {
            Sql("INSERT INTO MasterPlan (MasterPlanID, PlanDate, Manual_ID, Operator, Posted, Flag, PrintTimes) VALUES ('MP20261201001', '2026-12-01', 'SG1', 'admin', 0, 0, 0), ('MP20261202001', '2026-12-02', 'SG2', 'admin', 0, 0, 0);"
                + "INSERT INTO MasterPlanGoods (MasterPlanGoodsID, MasterPlanID, Goods_No, Quantity, Price, DpPrice) VALUES ('g1', 'MP20261201001', 'G001', 5, 35, 199), ('g2', 'MP20261202001', 'G002', 1, 50, 259);"
                + "INSERT INTO MasterPlanDetail (MasterPlanID, MasterPlanGoodsID, ColorID, Long, S1, S2) VALUES ('MP20261201001', 'g1', '01', '', 2, 3), ('MP20261202001', 'g2', '02', '', 1, 0)");
        }

        protected MasterPlanForm Open(string billID = null)
        {
            this.Form = billID == null ? new MasterPlanForm() : new MasterPlanForm(billID);
            this.Form.Show();
            Application.DoEvents();
            return this.Form;
        }

        /// <summary>Queues the answers for the next modal dialogs (OK when none is queued).</summary>
        protected void Answer(params DialogResult[] results)
        {
            // Each lambda captures its own r, so queued results keep their order.
            foreach (DialogResult r in results) this.answers.Enqueue(f => r);
        }
        protected void Answer(Func<Form, DialogResult> answer) { this.answers.Enqueue(answer); }

        /// <summary>
        /// Controls.Find searches nested controls and the first match is used; a missing name
        /// throws.
        /// </summary>
        protected T Get<T>(string name) where T : Control { return (T)this.Form.Controls.Find(name, true)[0]; }
        protected T Field<T>(string name)
        {
            // Walks up the base types because a non-public lookup on the derived type does not
            // return private fields declared in a base class.
            for (Type t = this.Form.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(this.Form);
            }
            throw new ArgumentException(name);
        }
        protected DevGridView View(string grid) { return (DevGridView)this.Get<DevGridControl>(grid).MainView; }

        protected BarItem Item(string name)
        {
            // Looks only at the links of the first Bar among the form's controls.
            return this.Form.Controls.OfType<Bar>().First().ItemLinks.First(l => l.Item.Name == name).Item;
        }
        /// <summary>
        /// DoEvents lets messages posted by the click run before the test goes on.
        /// </summary>
        protected void Click(string name) { this.Item(name).PerformClick(); Application.DoEvents(); }
        protected void Click(PopupMenu menu, int index) { menu.ItemLinks[index].Item.PerformClick(); Application.DoEvents(); }
        protected void Find(string billID)
        {
            ((DevExpress.XtraEditors.TextEdit)this.Get<MasterPlanFilter>("masterPlanFilter1").Controls.Find("txtBillID", true)[0]).Text = billID;
            this.Get<Button>("btnFind").PerformClick();
            Application.DoEvents();
        }

        /// <summary>Types a value into a grid cell as the user does: edit, type, leave.</summary>
        protected void Type(DevGridView view, string field, string text)
        {
            DataGridView g = (DataGridView)view.GridControl.Controls[0];
            view.FocusedColumn = view.Columns[field];
            // Asserting BeginEdit makes a read-only cell fail the test instead of typing nothing.
            Assert.True(g.BeginEdit(true));
            g.EditingControl.Text = text;
            g.EndEdit();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // The timer is stopped first so no tick runs against a disposed form.
            this.timer.Stop();
            if (this.Form != null) this.Form.Dispose();
        }
    }
}
