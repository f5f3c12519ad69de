using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

namespace MIDALIN.Backend
{
	/// <summary>
	/// Builds quests from encrypted ".midalin" files under the streaming assets folder for the current
	/// language, with a ".jax" companion file beside each one.
	/// </summary>
	public class EncryptedQuestBuilder : IQuestBuilder
	{
		public Language CurrentLanguage;

		public EncryptedQuestBuilder()
		{
		}

		public EncryptedQuestBuilder(Language lang)
		{
			CurrentLanguage = lang;
		}

		/// <summary>
		/// Static, so every builder shares one quest-id to file-path map; it is filled only by
		/// FetchShallowQuests, and Build or FetchAuxiliaries throw for any id not found there.
		/// </summary>
		private static Dictionary<Guid, string> cachedResource = new Dictionary<Guid, string>();

		Language IQuestBuilder.CurrentLanguage
		{
			get { return CurrentLanguage; }
			set { CurrentLanguage = value; }
		}

		public Situation Build(Guid uuid)
		{
			if (!cachedResource.ContainsKey(uuid))
				throw new System.Exception("Missing quest file");
			
			DefaultQuestParser parser = new DefaultQuestParser(new StreamReader(EncryptionManager.DecryptFile(cachedResource[uuid])));
			return parser.DeepParse();
		}

		public Dictionary<int, string> FetchAuxiliaries(Guid uuid)
		{
			if (!cachedResource.ContainsKey(uuid))
				throw new System.Exception("Missing quest file");
			
			// The companion file shares the quest file's folder and base name, e.g. "data/1/a.midalin"
			// maps to "data/1/a.jax".
			using (AuxFileParser parser = new AuxFileParser (EncryptionManager.DecryptFile (Path.GetDirectoryName (cachedResource [uuid]) + "/" + Path.GetFileNameWithoutExtension (cachedResource [uuid]) + ".jax")))
			{
				return parser.Parse ();
			}
		}

		public List<Quest> FetchShallowQuests()
		{
			List<Quest> readyQueue = new List<Quest>();

			// Folder name is the numeric language value, so language 1 reads "data/1".
			DirectoryInfo directory = new DirectoryInfo (Application.streamingAssetsPath + "/data/" + ((int)CurrentLanguage).ToString());

			foreach (FileInfo file in directory.GetFiles ())
			{
				if (Path.GetExtension (file.Name) == ".midalin")
				{
					using (StreamReader plainTextFileToBeParsed = new StreamReader (EncryptionManager.DecryptFile (file.FullName)))
					{
						DefaultQuestParser parser = new DefaultQuestParser (plainTextFileToBeParsed);
						readyQueue.Add (parser.ShallowParse ());

						// cache quest declaration linked file so it can be parsed for auxiliaries (i.e. language dependent strings)
						if (!cachedResource.ContainsKey (readyQueue.Last ().UUID))
							cachedResource.Add (readyQueue.Last ().UUID, file.FullName);

						// Must run after the cache entry exists, since FetchAuxiliaries throws on
						// uncached ids.
						readyQueue.Last ().SetLocalizableTexts (FetchAuxiliaries (readyQueue.Last ().UUID));
					}
				}
			}

			return readyQueue;
		}

		public List<Quest> RefreshShallowQuests()
		{
			// Clears paths from a previous language so the next fetch caches the current folder.
			cachedResource.Clear();

			return FetchShallowQuests();
		}
	}
}
