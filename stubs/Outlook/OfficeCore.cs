// Stand-in for Office's command bars (Microsoft.Office.Core): FindControl, controls with Caption/Execute, popups with Controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public class CommandBars
    {
        private readonly List<CommandBarControl> m_Controls;

        internal CommandBars(List<CommandBarControl> controls) { m_Controls = controls; }

        /// <summary>The first control (searching popups too) whose Id and Tag match the given ones; Type and Visible are not checked. Null if none.</summary>
        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null)
        {
            return Find(m_Controls, Given(Id) ? (int?)Convert.ToInt32(Id) : null, Given(Tag) ? Tag.ToString() : null);
        }

        private static CommandBarControl Find(IEnumerable<CommandBarControl> controls, int? id, string tag)
        {
            foreach (CommandBarControl c in controls)
            {
                if ((id == null || c.Id == id) && (tag == null || c.Tag == tag)) return c;
                CommandBarPopup p = c as CommandBarPopup;
                CommandBarControl inner = p == null ? null : Find(p.Controls.List, id, tag);
                if (inner != null) return inner;
            }
            return null;
        }

        private static bool Given(object o) { return o != null && !(o is Missing); }
    }

    /// <summary>A menu or toolbar (the item context menu passed to ItemContextMenuDisplay).</summary>
    public class CommandBar
    {
        internal CommandBar(string name) { Name = name; }

        public string Name { get; }
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControl
    {
        private readonly Action m_Action;

        internal CommandBarControl(int id, string caption, Action action)
        {
            Id = id;
            Caption = caption;
            m_Action = action;
        }

        public int Id { get; }
        public string Caption { get; set; }
        public string Tag { get; set; } = "";

        public void Execute()
        {
            if (m_Action != null) m_Action();
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        internal CommandBarPopup(int id, string caption, Action action) : base(id, caption, action) { }

        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControls : IEnumerable
    {
        internal readonly List<CommandBarControl> List = new List<CommandBarControl>();

        public int Count { get { return List.Count; } }

        /// <summary>1-based.</summary>
        public CommandBarControl this[object Index]
        {
            get
            {
                // Only a number works as the index in this stub, since a caption string fails in
                // Convert.ToInt32, whereas Office's Controls collection also accepts a control's
                // caption as the index.
                int i = Convert.ToInt32(Index);
                if (i < 1 || i > List.Count) throw new COMException("Array index out of bounds.");
                return List[i - 1];
            }
        }

        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }

        internal void Add(CommandBarControl c) { List.Add(c); }
    }
}
