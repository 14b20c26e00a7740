/*
 * Mirrors server-provided files into a CustomFiles folder under the documents directory, tracking
 * each by its relative name and MD5 hash in one static dictionary. Once server time is synced,
 * UpdateFiles scans the folder, hashes every file and asks the server about each one through
 * RequestFile, sending the local hash. Replies, and files pushed by the server unasked, go through
 * OnCustomFileReceived into Update. Update writes or deletes the file and raises Added, Changed or
 * Removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CommonNetwork;
using UnityEngine;

public class CustomFilesManager : SingletoneNetworkController {
	public const string directory = "CustomFiles/";
	/// <summary>
	/// Keyed by path relative to the CustomFiles folder and shared by the static handlers and the
	/// sync coroutine.
	/// </summary>
	private static readonly Dictionary<string, Entry> _files = new Dictionary<string, Entry>();

	private class Entry {
		public FileInfo fileInfo;
		
		public byte[] hash;

		public byte[] Content {
			get { return fileInfo.Exists ? File.ReadAllBytes(fileInfo.FullName) : null; }
			set {
				// Delete first, because CreateNew below throws if the file still exists; Refresh
				// makes Exists report the deletion. Deleting in a missing folder throws, and there
				// is nothing to delete there.
				if (fileInfo.Directory.Exists)
					fileInfo.Delete();
				fileInfo.Refresh();

				if (value == null) {
					hash = new byte[0];

					// The folder is removed only once no file remains anywhere beneath it.
					if (fileInfo.Directory.Exists && fileInfo.Directory.GetFiles("*", SearchOption.AllDirectories).Length == 0)
						fileInfo.Directory.Delete();
				} else {
					if (!fileInfo.Directory.Exists)
						fileInfo.Directory.Create();

					using (var writting = new FileStream(fileInfo.FullName, FileMode.CreateNew)) {
						writting.Write(value, 0, value.Length);
					}
					// Exists was cached as false by the Refresh above; without this the entry of a
					// file just written reads as missing.
					fileInfo.Refresh();

					var hasher = MD5.Create();
					hash = hasher.ComputeHash(value);
				}
			}
		}

		public void ComputeHash () {
			var hasher = MD5.Create();
			var data = Content;
			// An empty file gets the same empty hash as a missing one.
			hash = data == null || data.Length == 0 ? new byte[0] : hasher.ComputeHash(Content);
		}
	}

	static CustomFilesManager() {
		ServerEventHandler.CustomFileReceived += OnCustomFileReceived;
	}

	public static event Action<string> Added;
	public static event Action<string> Removed;
	public static event Action<string> Changed;

	/// <summary>
	/// Yields false while waiting. The last value is true if the file is known after the reply, and
	/// false on timeout or removal. Without updateCache, an existing cached file returns true
	/// without a request.
	/// </summary>
	public static IEnumerator<bool> RequestFile(string fileName, bool updateCache) {
		if (string.IsNullOrEmpty(fileName))
			throw new ArgumentException("fileName");


		Entry entry;
		if (!updateCache && _files.TryGetValue(fileName, out entry) && entry.fileInfo.Exists) {
			yield return true;
			yield break;
		}

		IEnumerator<byte[]> request;
		using (var stream = new MemoryStream()) {
			using (var writer = new BinaryWriter(stream)) {
				// Request layout is a message byte, the name, a ushort hash length and the hash. A
				// 16-byte MD5 is sent as length 16; an unknown file sends length 0.
				writer.Write((byte)25);
				writer.Write(fileName);
				if (_files.TryGetValue(fileName, out entry)) {
					writer.Write((ushort)entry.hash.Length);
					writer.Write(entry.hash);
				} else {
					writer.Write((ushort)0);
				}
				
				stream.Seek(0, SeekOrigin.Begin);
				request = ServerConnection.Request(stream.ToArray(), TimeSpan.FromSeconds(30));
			}
		}

		byte[] response = null;
		// Only the last value produced by the request is kept; a null there means no reply,
		// reported as false.
		while (request.MoveNext()) {
			response = request.Current;
			yield return false;
		}

		if (response == null) {
			yield return false;
			yield break;
		}

		using (var stream = new MemoryStream(response)) {
			using (var reader = new BinaryReader(stream)) {
				OnCustomFileReceived(reader);
			}
		}

		yield return _files.ContainsKey(fileName);
	}

	private static void Update(string fileName, byte[] content) {
		if (string.IsNullOrEmpty(fileName))
			throw new ArgumentException("fileName");

		Entry entry;
		if (_files.TryGetValue(fileName, out entry)) {
			// Setting Content writes or deletes the file, so Exists afterwards decides between
			// Changed and Removed.
			entry.Content = content;

			if (entry.fileInfo.Exists) {
				if (Changed != null)
					Changed(fileName);
			} else {
				_files.Remove(fileName);
				if (Removed != null)
					Removed(fileName);
			}
		} else if (content != null) {
			// Only non-null content creates an entry. A name that resolves outside the folder,
			// such as "../x", is dropped silently.
			var outFilePath = Path.Combine(NativePlugin.GetDocumentsDirectory(), directory + fileName);
			if (!IsInsideDirectory(outFilePath, Path.Combine(NativePlugin.GetDocumentsDirectory(), directory)))
				return;

			entry = new Entry {fileInfo = new FileInfo(outFilePath), Content = content};

			_files[fileName] = entry;

			if (Added != null)
				Added(fileName);
		}
	}

	private static bool IsInsideDirectory(string path, string root) {
		var rootFull = Path.GetFullPath(root);
		// The trailing separator keeps a sibling such as "CustomFilesX" from passing the prefix
		// check.
		if (!rootFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !rootFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			rootFull += Path.DirectorySeparatorChar;
		return Path.GetFullPath(path).StartsWith(rootFull, StringComparison.Ordinal);
	}

	private static void OnCustomFileReceived(BinaryReader reader) {
		var fileName = reader.ReadString();
		// Reply layout is the name and an action byte. Keep stops here, and Add is followed by a
		// uint32 length and the bytes. Any other action leaves content null, which deletes the
		// file.
		var action = (FileAction)reader.ReadByte();

		if (action == FileAction.Keep)
			return;

		byte[] content = null;
		if (action == FileAction.Add) {
			var length = reader.ReadUInt32();
			content = reader.ReadBytes((int)length);
		}

		Update(fileName, content);
	}

	protected override void AwakeActions() {
		// Handles the case where time is already synced, then reacts to every later change to
		// synced.
		OnServerTimeSyncked(ServerTime.IsSyncked);
		ServerTime.IsSynckedChanged += OnServerTimeSyncked;
	}

	protected override void DestroyActions() {
		ServerTime.IsSynckedChanged -= OnServerTimeSyncked;
	}

	private void OnServerTimeSyncked(bool status) {
		if (status)
			StartCoroutine(UpdateFiles());
	}

	private System.Collections.IEnumerator UpdateFiles() {
		var finalRootDirectoryPath = Path.Combine(NativePlugin.GetDocumentsDirectory(), directory);
		var rootInfo = new DirectoryInfo(finalRootDirectoryPath);
		
		if (!rootInfo.Exists)
			yield break;

		foreach (var fileInfo in rootInfo.GetFiles("*", SearchOption.AllDirectories)) {
			// Strips the root prefix to get the same relative key Update uses.
			var finalFileName = fileInfo.FullName.Substring(finalRootDirectoryPath.Length);

			var fileEntry = new Entry { fileInfo = fileInfo };
			fileEntry.ComputeHash();

			_files[finalFileName] = fileEntry;
		}

		// Iterates a snapshot, because a reply can remove keys while the loop runs.
		foreach (var fileName in _files.Keys.ToArray()) {
			var request = RequestFile(fileName, true);
			while (request.MoveNext()) {
				yield return null;
			}
		}
	}
}
