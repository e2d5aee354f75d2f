// Stand-in for the CristiPotlog.Controls wizard control: it shows one page of Pages at a time
// above a Back, Next and Cancel button bar. Only the members that mainForm uses are here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CristiPotlog.Controls
{
	public enum WizardPageStyle
	{
		Standard,
		Finish
	}

	public class WizardPage : Panel
	{
		public WizardPageStyle Style { get; set; }
	}

	public class Wizard : Control
	{
		public delegate void BeforeSwitchPagesEventHandler(object sender, BeforeSwitchPagesEventArgs e);
		public delegate void AfterSwitchPagesEventHandler(object sender, AfterSwitchPagesEventArgs e);

		public class BeforeSwitchPagesEventArgs : EventArgs
		{
		}

		public class AfterSwitchPagesEventArgs : EventArgs
		{
			public AfterSwitchPagesEventArgs(int newIndex)
			{
				NewIndex = newIndex;
			}

			public int NewIndex { get; private set; }
		}

		public event BeforeSwitchPagesEventHandler BeforeSwitchPages;
		public event AfterSwitchPagesEventHandler AfterSwitchPages;
		public event CancelEventHandler Cancel;

		private List<WizardPage> pages = new List<WizardPage>();
		private Button back = new Button();
		private Button next = new Button();
		private Button cancel = new Button();
		private int index = -1;

		public Wizard()
		{
			Panel bar = new Panel();
			bar.Dock = DockStyle.Bottom;
			bar.Height = 48;
			back.Text = "< Back";
			back.Location = new Point(216, 12);
			back.Click += delegate { if (index > 0) SwitchTo(index - 1); };
			next.Location = new Point(297, 12);
			next.Click += delegate { Next(); };
			cancel.Text = "Cancel";
			cancel.Location = new Point(384, 12);
			cancel.Click += new EventHandler(cancel_Click);
			bar.Controls.AddRange(new Control[] { back, next, cancel });
			Controls.Add(bar);
		}

		public List<WizardPage> Pages
		{
			get { return pages; }
		}

		public bool NextEnabled
		{
			get { return next.Enabled; }
			set { next.Enabled = value; }
		}

		public bool BackEnabled
		{
			get { return back.Enabled; }
			set { back.Enabled = value; }
		}

		public bool CancelEnabled
		{
			get { return cancel.Enabled; }
			set { cancel.Enabled = value; }
		}

		/// <summary>
		/// Moves on to the next page, or closes the form on a finish page; nothing happens while
		/// the Next button is disabled.
		/// </summary>
		public void Next()
		{
			if (!next.Enabled)
				return;
			if (pages[index].Style == WizardPageStyle.Finish)
				FindForm().Close();
			else
				SwitchTo(index + 1);
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			SwitchTo(0);
		}

		private void SwitchTo(int newIndex)
		{
			if (BeforeSwitchPages != null)
				BeforeSwitchPages(this, new BeforeSwitchPagesEventArgs());
			index = newIndex;
			for (int i = 0; i < pages.Count; i++)
				pages[i].Visible = i == index;
			next.Text = pages[index].Style == WizardPageStyle.Finish ? "Finish" : "Next >";
			if (AfterSwitchPages != null)
				AfterSwitchPages(this, new AfterSwitchPagesEventArgs(index));
		}

		private void cancel_Click(object sender, EventArgs e)
		{
			CancelEventArgs args = new CancelEventArgs();
			if (Cancel != null)
				Cancel(this, args);
			if (!args.Cancel)
				FindForm().Close();
		}
	}
}
