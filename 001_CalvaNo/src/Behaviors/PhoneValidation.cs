/*
 * Formats an Entry's text against a mask as the user types: each mask character other than 'X' is
 * a literal inserted at its index, and input longer than the mask is cut back. Setting Mask
 * rebuilds the table of literals. Attaching the behavior subscribes to TextChanged and detaching
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CalvaNo.Behaviors
{
	/// <summary>
	/// Behavior for Masks for <see cref="Xamarin.Forms.Entry"/>
	/// Based on examples on GitHub: https://github.com/xamarin/Xamarin.Forms-AttachableBehaviors
	/// Modified to work with both, Android and iOS devices. Originals was not working on iOS (value in entry was reverted).
	/// </summary>
	public class PhoneValidation : Behavior<Entry>
	{
		private string _mask = "";
		public string Mask
		{
			get { return _mask; }
			set
			{
				if (string.Equals(_mask, value, StringComparison.Ordinal))
				{
					return;
				}

				_mask = value;
				OnPropertyChanged("Mask");

				SetPositions();
			}
		}

		private IDictionary<int, char> _positions;

		protected override void OnAttachedTo(Entry entry)
		{
			entry.TextChanged += OnEntryTextChanged;
			base.OnAttachedTo(entry);
		}

		protected override void OnDetachingFrom(Entry entry)
		{
			entry.TextChanged -= OnEntryTextChanged;
			base.OnDetachingFrom(entry);
		}

		private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
		{
			var entry = sender as Entry;

			var text = entry.Text;

			if (string.IsNullOrWhiteSpace(text) || _positions == null)
				return;

			if (text.Length > _mask.Length)
			{
				// Removes only the last character. Assigning Text raises TextChanged again, so the
				// handler runs once more on the shortened text.
				entry.Text = text.Remove(text.Length - 1);
				return;
			}

			// With mask "(XXX) XXX-XXXX", typing "5" gives "5". Index 0 expects '(', so the text
			// becomes "(5". The ')' at index 4 is skipped until the text reaches five characters.
			foreach (var position in _positions)
			{
				if (text.Length >= position.Key + 1)
				{
					var value = position.Value.ToString();
					if (text.Substring(position.Key, 1) != value)
						text = text.Insert(position.Key, value);
				}
			}

			if (entry.Text != text)
				entry.Text = text;
		}

		private void SetPositions()
		{
			if (string.IsNullOrEmpty(Mask))
			{
				_positions = null;
				return;
			}

			var positions = new Dictionary<int, char>();

			for (var i = 0; i < Mask.Length; i++)
				if (Mask[i] != 'X')
					positions.Add(i, Mask[i]);

			_positions = positions;
		}
	}
}
