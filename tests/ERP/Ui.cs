using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BackEnd.Tests.ERP
{
    /// <summary>
    /// Acts on the program's windows as a user would: a WinForms timer watches the open forms while
    /// the program's modal dialogs run, and carries out each step once its window is there.
    /// </summary>
    public sealed class Ui
    {
        private readonly List<KeyValuePair<string, Func<Action>>> steps = new List<KeyValuePair<string, Func<Action>>>();
        private int next;
        private bool acting;
        private Exception failure;
        private DateTime deadline;

        /// <summary>The texts of the message boxes answered, in order.</summary>
        public readonly List<string> Messages = new List<string>();

        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>A step that waits until find gives a value, then acts on it.</summary>
        public Ui Then<T>(string what, Func<T> find, Action<T> act) where T : class
        {
            steps.Add(new KeyValuePair<string, Func<Action>>(what, () =>
            {
                T found = find();
                return found == null ? (Action)null : () => act(found);
            }));
            return this;
        }

        public Ui On<T>(Action<T> act) where T : Form
        {
            return Then(typeof(T).Name, Open<T>, act);
        }

        private static Form Dialog(string typeName)
        {
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.GetType().Name == typeName);
        }

        private static object Field(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f != null) return f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        /// <summary>Answers the next message box with its first button.</summary>
        public Ui Message()
        {
            return Then("message box", () => Dialog("MessageBoxForm"), box =>
            {
                Messages.Add((string)Field(box, "msgbox_text"));
                ((Button[])Field(box, "buttons"))[0].PerformClick();
            });
        }

        /// <summary>Types a path into the next open or save dialog and confirms it.</summary>
        public Ui File(string path)
        {
            return Then("file dialog for " + path, () => Dialog("DialogForm"), form =>
            {
                object dialog = Field(form, "owner");
                ((ComboBox)Field(dialog, "fileNameComboBox")).Text = path;
                ((Button)Field(dialog, "openSaveButton")).PerformClick();
            });
        }

        /// <summary>Runs start (which may block in modal dialogs) and carries out every step.</summary>
        public void Run(Action start)
        {
            deadline = DateTime.Now.AddSeconds(30);
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (acting) return;
                if (DateTime.Now > deadline)
                {
                    Form box = Dialog("MessageBoxForm");
                    if (box != null && failure == null) failure = new Exception("Unexpected message: " + Field(box, "msgbox_text"));
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.Close();
                    return;
                }
                if (next >= steps.Count) return;
                Action act = steps[next].Value();
                if (act == null) return;
                next++;
                acting = true;
                Open<Form>().BeginInvoke(new Action(() =>
                {
                    acting = false;
                    try { act(); }
                    catch (Exception ex) { failure = failure ?? ex; deadline = DateTime.Now; }
                }));
            };
            timer.Start();
            try
            {
                start();
                while (next < steps.Count && DateTime.Now < deadline) Application.DoEvents();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            Assert.True(next == steps.Count, "Not reached: " + (next < steps.Count ? steps[next].Key : ""));
        }
    }
}
