// Stand-in for the user at Excel's message boxes: answers each Windows Forms message box the
// add-in shows (under Xvfb), with the next queued answer or else its first button, and records it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ExcelStandIn
{
    public static class MessageBoxes
    {
        private static readonly ConcurrentQueue<DialogResult> Answers = new ConcurrentQueue<DialogResult>();
        private static Thread _watcher;

        /// <summary>Each box shown, as "caption: text => answer".</summary>
        public static readonly ConcurrentQueue<string> Shown = new ConcurrentQueue<string>();

        public static void Answer(DialogResult answer)
        {
            Answers.Enqueue(answer);
            Watch();
        }

        public static void Watch()
        {
            lock (Answers)
            {
                if (_watcher != null)
                {
                    return;
                }
                _watcher = new Thread(Loop) { IsBackground = true, Name = "message box user" };
                _watcher.Start();
            }
        }

        private static void Loop()
        {
            var answered = new HashSet<Form>();
            while (true)
            {
                Thread.Sleep(100);
                List<Form> forms;
                try
                {
                    forms = Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox") && f.Visible).ToList();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                foreach (var form in forms.Where(answered.Add))
                {
                    var text = Field(form, "msgbox_text") as string;
                    var buttons = Field(form, "msgbox_buttons") is MessageBoxButtons b ? b : MessageBoxButtons.OK;
                    // A queued answer is given even when the box has no such button, so an OK-only
                    // box can close here with No, which a Windows Forms message box shown to a
                    // user never returns.
                    var answer = Answers.TryDequeue(out var queued) ? queued
                        : buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes
                        : buttons == MessageBoxButtons.RetryCancel ? DialogResult.Retry
                        : buttons == MessageBoxButtons.AbortRetryIgnore ? DialogResult.Abort : DialogResult.OK;
                    var line = form.Text + ": " + text + " => " + answer;
                    Shown.Enqueue(line);
                    Console.WriteLine("message box " + line);
                    form.BeginInvoke((Action)(() => form.DialogResult = answer));
                }
            }
        }

        private static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(target);
    }
}
