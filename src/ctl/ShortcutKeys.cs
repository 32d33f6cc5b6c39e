using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// The keyboard shortcuts of one component. Keys before the Keys.Modifiers marker are handled
	/// by the form (FormEx); keys after it are only shown, because the focused control or the
	/// form's AcceptButton handles them natively.
	/// </summary>
	public class ShortcutKeys {
		private readonly Keys[] keys;
		private readonly Func<bool> enabled;

		public ShortcutKeys(object component, params Keys[] keys) : this(component, null, keys) {
		}

		private ShortcutKeys(object component, Func<bool> enabled, Keys[] keys) {
			this.Component = component;
			this.enabled = enabled;
			this.keys = keys ?? new Keys[0];
		}

		/// <summary>
		/// The control, tool strip item or tab page the keys act on, or a ToolHint for an entry that
		/// has no component of its own.
		/// </summary>
		public object Component { get; private set; }

		/// <summary>
		/// A further condition, like the one given to Manager.Add: the keys are handled only while
		/// it returns true.
		/// </summary>
		public Func<bool> PreProcess { get; set; }

		/// <summary>
		/// The keys the form handles, that is those before the Keys.Modifiers marker.
		/// </summary>
		public IEnumerable<Keys> Keys {
			get { return keys.TakeWhile(k => k != System.Windows.Forms.Keys.Modifiers); }
		}

		/// <summary>
		/// Every key as registered, the Keys.Modifiers marker included.
		/// </summary>
		public IEnumerable<Keys> Get() {
			return keys;
		}

		/// <summary>
		/// The shown keys joined by ", ", for example "Ctrl+C, Ctrl+Insert".
		/// </summary>
		public string ShortcutKeyDisplayString() {
			return string.Join(", ", keys.Where(k => k != System.Windows.Forms.Keys.Modifiers).Select(k => XShortcutKeys.ShortcutKeyDisplayString(k)));
		}

		/// <summary>
		/// True while both the condition given to Add and PreProcess allow the keys.
		/// </summary>
		internal bool IsEnabled {
			get { return (enabled == null || enabled()) && (PreProcess == null || PreProcess()); }
		}

		/// <summary>
		/// The shortcuts of a form, in registration order. The same key may be registered for several
		/// components; the first entry whose conditions hold and whose component is usable acts.
		/// </summary>
		public class Manager : IEnumerable<ShortcutKeys> {
			private readonly List<ShortcutKeys> list = new List<ShortcutKeys>();

			public void Add(IComponent component, params Keys[] keys) {
				Add(new ShortcutKeys(component, null, keys));
			}

			public void Add(IComponent component, Func<bool> enabled, params Keys[] keys) {
				Add(new ShortcutKeys(component, enabled, keys));
			}

			/// <summary>
			/// A menu item also shows its keys beside its text.
			/// </summary>
			public void Add(ShortcutKeys shortcutKeys) {
				list.Add(shortcutKeys);
				var item = shortcutKeys.Component as ToolStripMenuItem;
				if (item != null) {
					item.ShortcutKeyDisplayString = shortcutKeys.ShortcutKeyDisplayString();
				}
			}

			/// <summary>
			/// The first entry registered for the component; an entry without keys when there is none,
			/// so callers need no null check.
			/// </summary>
			public ShortcutKeys Get(object component) {
				return list.FirstOrDefault(k => k.Component == component) ?? new ShortcutKeys(component);
			}

			public IEnumerator<ShortcutKeys> GetEnumerator() {
				return list.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}
	}
}
