/*
 * Adds buttons to a form's right-click popup menu. Each Init method appends one button whose click
 * handler captures the arguments given at setup. The save button stores column settings for each
 * grid view under its matching name. The picture button flips a shared flag, then asks for the
 * picture of the given view.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Torvoza.Common;
using Torvoza.Core;

namespace Torvoza.Controls
{
    /// <summary>
    /// 单据右键菜单：保存列设置、显示图片
    /// </summary>
    public class ContextMenuManager
    {
        private PopupMenu _Menu;
        private Form _Form;

        public ContextMenuManager(PopupMenu menu, Form form)
        {
            this._Menu = menu;
            this._Form = form;
        }

        /// <summary>
        /// Every button goes onto the same popup, so items appear in the order the Init methods are
        /// called.
        /// </summary>
        private BarItem AddItem(string caption, ItemClickEventHandler handler)
        {
            BarButtonItem item = new BarButtonItem();
            item.Caption = caption;
            item.ItemClick += handler;
            this._Menu.AddItem(item);
            return item;
        }

        /// <summary>
        /// 保存列设置：把各表格的列设置存入GridProperty
        /// </summary>
        public void InitSavePropertis(string formName, string userID, DevGridView[] views, string[] viewNames)
        {
            this.AddItem("保存列设置", delegate
            {
                // views and viewNames are paired by index, so viewNames must be at least as long
                // as views.
                for (int i = 0; i < views.Length; i++)
                    PropertisManager.SaveGridViewPropertis(formName, userID, views[i], viewNames[i]);
            });
        }

        /// <summary>
        /// 显示图片：打开或关闭当前商品的图片窗口
        /// </summary>
        public void InitShowPicture(DevGridView view)
        {
            this.AddItem("显示图片", delegate
            {
                // The flag is static, so toggling it here changes it for every caller that reads
                // it, not only for this view.
                BusinessControlComm.IsShowPicture = !BusinessControlComm.IsShowPicture;
                BusinessControlComm.ShowPicture(true, view);
            });
        }
    }
}
