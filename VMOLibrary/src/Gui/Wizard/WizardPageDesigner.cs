/*
 * Gives wizard pages a design-time "Remove Page" verb and defines event data that identifies a
 * page by its index in a page collection. The verb handler wraps the removal in a designer
 * transaction and brackets the change with change-service notifications, so the designer can
 * record and undo it. PageEventArgs resolves its page from the stored index and collection each
 * time it is read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Gui.Wizard
{
    public class WizardPageDesigner : ParentControlDesigner
    {
        #region Properties

        public override DesignerVerbCollection Verbs
        {
            get
            {
                // A new collection is built on every access, each with a fresh verb bound to this
                // designer.
                return new DesignerVerbCollection(new DesignerVerb[]{
                                                                          new DesignerVerb("Remove Page",new EventHandler(handleRemovePage))
                                                                      });
            }
        }

        #endregion
        #region Methods

        private void handleRemovePage(object sender, EventArgs e)
        {
            //get the page we're on
            WizardPage page = this.Control as WizardPage;

            //get designer host and change services
            IDesignerHost deshost = (IDesignerHost)this.GetService(typeof(IDesignerHost));
            IComponentChangeService changesvc = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));

            // Grouping the steps below in one transaction lets the designer treat them as a single
            // undoable action.
            DesignerTransaction changetran = deshost.CreateTransaction("Remove Page");

            //remove page from wizard or just destroy it if it isn't in one
            if (page.Parent is Wizard)
            {
                Wizard wiz = page.Parent as Wizard;

                // Announcing the change on the parent wizard before touching Pages and Controls
                // lets the designer persist the wizard's new page list.
                changesvc.OnComponentChanging(wiz, null);
                wiz.Pages.Remove(page);
                wiz.Controls.Remove(page);
                changesvc.OnComponentChanged(wiz, null, null, null);

                // The host destroys the page only after it is detached from both collections.
                deshost.DestroyComponent(page); 
            }
            else
            {
                changesvc.OnComponentChanging(page, null);
                // A page outside a wizard is disposed directly rather than through the designer
                // host.
                page.Dispose();
                changesvc.OnComponentChanged(page, null, null, null);
            }

            changetran.Commit();
        }
        #endregion
    }
    #region Event Handling Classes

    public class PageEventArgs : System.EventArgs
    {
        #region Member Fields

        private int vPage;
        private PageCollection vPages;

        #endregion
        #region Constructors

        public PageEventArgs(int index,PageCollection pages)
        {
            vPage = index; vPages = pages;
        }

        #endregion

        #region Properties

        public WizardPage Page
        {
            get
            {
                //this ensures that regardless of validity or intent, we won't throw
                //an exception just because someone is accessing the property indiscriminately
                if (vPage >= 0 && vPage < vPages.Count) 
                    return vPages[vPage];
                else 
                    return null;
            }
            set
            {
                // Stores the page's current position, so a later reordering of the collection
                // changes which page the getter returns.
                if (vPages.Contains(value))
                    vPage = vPages.IndexOf(value);
                else
                    throw new ArgumentOutOfRangeException("value",value,"The page you tried to set was not found in the wizard.");
            }
        }

        /// <summary>
        /// Returns the raw stored index, which may be out of range even while Page returns null.
        /// </summary>
        public int PageIndex
        {
            get{return vPage;}
        }

        #endregion
    }

    #endregion
}
