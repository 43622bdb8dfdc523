using System.Collections;

namespace Gui.Wizard
{
    /// <summary>
    /// The ordered pages of a wizard. A page's index here is what NextPageToShow, BackPageToShow
    /// and PageEventArgs refer to; adding a page does not add it to the wizard's Controls.
    /// </summary>
    public class PageCollection : CollectionBase
    {
        public WizardPage this[int index]
        {
            get { return (WizardPage)List[index]; }
        }

        public int Add(WizardPage page)
        {
            return List.Add(page);
        }

        public void AddRange(WizardPage[] pages)
        {
            foreach (WizardPage page in pages)
            {
                List.Add(page);
            }
        }

        public bool Contains(WizardPage page)
        {
            return List.Contains(page);
        }

        public int IndexOf(WizardPage page)
        {
            return List.IndexOf(page);
        }

        public void Remove(WizardPage page)
        {
            List.Remove(page);
        }
    }
}
