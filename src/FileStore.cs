/*
 * Maps a key-value store onto a directory: each item is a file named by its key, and each
 * sub-store is a subdirectory. Strings are kept as UTF-8 and string arrays as a JSON array.
 * Missing items read as null, and a missing directory lists no sub-stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Cloud.Analytics
{
	internal class FileStore : IFileStore
	{
		string m_Path;

		public FileStore (string path)
		{
			m_Path = path;
		}

		public void PutItem (string name, byte[] value)
		{
			// Directories are made only on write, so CreateSubFileStore on its own never touches
			// the disk.
			Directory.CreateDirectory (m_Path);
			File.WriteAllBytes (ItemPath (name), value);
		}

		public void PutItem (string name, string[] value)
		{
			PutItem (name, Json.Serialize (value));
		}

		public void PutItem (string name, string value)
		{
			PutItem (name, Encoding.UTF8.GetBytes (value));
		}

		public byte[] GetItem (string name)
		{
			return HasItem (name) ? File.ReadAllBytes (ItemPath (name)) : null;
		}

		public string[] GetStringItems (string name)
		{
			string value = GetStringItem (name);
			return value == null ? null : ((List<object>)Json.Deserialize (value)).ConvertAll (item => (string)item).ToArray ();
		}

		public string GetStringItem (string name)
		{
			byte[] value = GetItem (name);
			return value == null ? null : Encoding.UTF8.GetString (value);
		}

		public void DeleteItem (string name)
		{
			File.Delete (ItemPath (name));
		}

		public void DeleteSubStore (string name)
		{
			// Deletes recursively; a missing sub-store is a no-op.
			if (HasSubStore (name))
				Directory.Delete (ItemPath (name), true);
		}

		public void DeleteAll ()
		{
			if (Directory.Exists (m_Path))
				Directory.Delete (m_Path, true);
		}

		public bool HasItem (string name)
		{
			return File.Exists (ItemPath (name));
		}

		public bool HasSubStore (string name)
		{
			return Directory.Exists (ItemPath (name));
		}

		public IFileStore CreateSubFileStore (string subPath)
		{
			return new FileStore (ItemPath (subPath));
		}

		public string[] GetSubStorePath ()
		{
			if (!Directory.Exists (m_Path))
				return new string[0];
			string[] names = Array.ConvertAll (Directory.GetDirectories (m_Path), Path.GetFileName);
			// Ordinal order compares char by char, so fixed-width numeric prefixes sort by value:
			// 0001_5 comes before 0002_3, which ArchiveManager relies on for oldest-first order.
			Array.Sort (names, StringComparer.Ordinal);
			return names;
		}

		public string GetCachePath ()
		{
			return m_Path;
		}

		public string GetStoreName ()
		{
			return Path.GetFileName (m_Path);
		}

		string ItemPath (string name)
		{
			return Path.Combine (m_Path, name);
		}
	}
}
