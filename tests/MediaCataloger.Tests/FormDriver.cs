using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MediaCataloger.Tests
{
    /// <summary>
    /// Drives the program's forms as a user does: their controls by name, and each modal window
    /// that an action opens answered in turn.
    /// </summary>
    static class FormDriver
    {
        public static T Control<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void Click(object form, string button)
        {
            object control = Control<object>(form, button);
            if (control is ToolStripItem)
                ((ToolStripItem)control).PerformClick();
            else
                control.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Runs the action; each modal window it opens goes to the next answer, in the order the windows opened.
        /// </summary>
        public static void Answer(Action action, params Action<Form>[] answers)
        {
            var queue = new Queue<Action<Form>>(answers);
            var answered = new HashSet<Form>();
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x.Visible && !answered.Contains(x));
                    if (form != null && queue.Count > 0)
                    {
                        answered.Add(form);
                        queue.Dequeue()(form);
                    }
                };
                timer.Start();
                action();
            }
            Assert.Empty(queue);
        }

        /// <summary>
        /// Answers a message box with a button, keeping its text.
        /// </summary>
        public static Action<Form> MessageBox(DialogResult button, List<string> texts)
        {
            return form =>
            {
                texts.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                form.DialogResult = button;
            };
        }
    }
}
