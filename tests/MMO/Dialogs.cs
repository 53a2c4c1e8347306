using System;
using System.Reflection;
using System.Windows.Forms;

namespace Tests.MMO
{
	/// <summary>
	/// Answers the program's modal dialogs and message boxes from a UI timer, which the modal
	/// loops keep running. Each answer is posted, so the timer is free while the dialog reacts.
	/// </summary>
	static class Dialogs
	{
		/// <summary>
		/// Calls answer with the newest visible form (the dialog on top) every 100 ms until it
		/// returns true.
		/// </summary>
		public static void Answer(Func<Form, bool> answer)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
				{
					Form form = Application.OpenForms[i];
					if (form.Visible)
					{
						if (answer(form))
						{
							timer.Stop();
							timer.Dispose();
						}
						return;
					}
				}
			};
			timer.Start();
		}

		/// <summary>
		/// The text of a message box, or null for any other form.
		/// </summary>
		public static string MessageText(Form form)
		{
			FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return text == null ? null : (string)text.GetValue(form);
		}

		public static void Post(Control control, Action action)
		{
			control.BeginInvoke(action);
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);
		}

		public static void Call(object owner, string name, params object[] arguments)
		{
			owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(owner, arguments);
		}
	}
}
