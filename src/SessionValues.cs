/*
 * Gives typed reads with defaults, and writes, over a dictionary kept by reference, so each put
 * changes the caller's dictionary. A nested dictionary comes back wrapped over that same inner
 * dictionary. Both GetItemValue forms return false and leave the ref argument unchanged when the
 * item is missing or of another type.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	internal class SessionValues : ISessionValues
	{
		Dictionary<string, object> m_Values;

		public SessionValues (Dictionary<string, object> values)
		{
			m_Values = values;
		}

		public void PutItem (string name, object value)
		{
			m_Values [name] = value;
		}

		public object GetItem (string name)
		{
			return GetItem (name, null);
		}

		public object GetItem (string name, object defaultValue)
		{
			object value;
			return m_Values.TryGetValue (name, out value) ? value : defaultValue;
		}

		public bool GetItemValue (string name, ref ISessionValues value)
		{
			var values = GetItem (name) as Dictionary<string, object>;
			if (values == null)
				return false;
			value = new SessionValues (values);
			return true;
		}

		public bool GetItemValue<T> (string name, ref T value)
		{
			object item = GetItem (name);
			if (!(item is T))
				return false;
			value = (T)item;
			return true;
		}

		public T[] ConvertToArray<T> (List<object> list)
		{
			// Each element goes through Convert.ChangeType, so a list of longs can become an
			// int[]. An element that cannot convert throws.
			return list.ConvertAll (item => (T)Convert.ChangeType (item, typeof (T))).ToArray ();
		}
	}
}
