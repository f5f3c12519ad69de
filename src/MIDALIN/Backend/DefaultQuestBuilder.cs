using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

/// <summary>
/// The class which construct the quest from the sources files
/// </summary>
namespace MIDALIN.Backend {
    public class DefaultQuestBuilder : IQuestBuilder {
        public Language CurrentLanguage;



        /// <summary>
        /// Cache the resource path to spare directories indexing if unnecessary.
        /// May be cleared from the calling process.
        /// </summary>
        private static Dictionary<Guid, string> cachedResource = new Dictionary<Guid, string>();

        Language IQuestBuilder.CurrentLanguage {
            get {
                return CurrentLanguage;
            }
            set {
                CurrentLanguage = value;
            }
        }

        public DefaultQuestBuilder() {

        }

        public DefaultQuestBuilder(Language lang) {
            CurrentLanguage = lang;
        }

        public Situation Build(Guid uuid) {
            //check for cached
            if(!cachedResource.ContainsKey(uuid)) {
                throw new Exception("Missing quest file");
            }
            using(var fs = new StreamReader(cachedResource[uuid])) {
                var parser = new DefaultQuestParser(fs);
                return parser.DeepParse();
            }
        }

        /// <summary>
        /// Fetch the later-added dictionary from quest to translate the queries. Looks for auxiliary files named file.jax.
        /// </summary>
        /// <param name="uuid">Uuid of the quest</param>
        /// <returns>Dictionary of id and text</returns>
        public Dictionary<int, string> FetchAuxiliaries(Guid uuid) {
            //check for cached
            if(!cachedResource.ContainsKey(uuid)) {
                throw new Exception("Missing quest file");
            }
            var directory = Path.GetDirectoryName(cachedResource[uuid]);
            var fileName = Path.GetFileNameWithoutExtension(cachedResource[uuid]);

            // The .jax file must share the .midalin file's directory and base name. If it is missing,
            // the constructor throws.
            using(var parser = new AuxFileParser(directory + "/" + fileName + ".jax")) {
                return parser.Parse();
            }
        }

        /// <summary>
        /// Get all the quest from the path
        /// </summary>
        /// <returns>A list of partial quest with only the file version, name and guid</returns>
        public List<Quest> FetchShallowQuests() {
            var response = new List<Quest>();


            // Quest files are looked up in a folder named after the language enum value, for
            // example Quests/ENG.
            var dirPath = Application.streamingAssetsPath + "/Quests/" + CurrentLanguage.ToString();
            var dir = new DirectoryInfo(dirPath);
            var files = dir.GetFiles();

            foreach(var file in files) {
                if(Path.GetExtension(file.Name) == ".midalin") {
                    using(var fs = new StreamReader(file.FullName)) {
                        var parser = new DefaultQuestParser(fs);
                        response.Add(parser.ShallowParse());
                        // If two files share a UUID, the first path stays cached, but both quests
                        // are still added to the list.
                        if(!cachedResource.ContainsKey(response.Last().UUID)) {
                            cachedResource.Add(response.Last().UUID, file.FullName);
                        }
                        response.Last().SetLocalizableTexts(FetchAuxiliaries(response.Last().UUID));
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Cleanup the cached resource dictionary and refreshes it.
        /// </summary>
        public List<Quest> RefreshShallowQuests() {
            // Clears the cache first, so quests whose files were removed can no longer be built.
            cachedResource.Clear();
            return FetchShallowQuests();
        }
    }
}
