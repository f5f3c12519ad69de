using UnityEngine;

using System.IO;
using System.Security.Cryptography;
using Steamworks;
using System;

namespace MIDALIN.Backend {

    /// <summary>
    /// Manages game saves, profiles are stored in m.dat inside the persistent data path
    /// </summary>
    public class ProfileManager {
        public const int PROFILE_AMOUNT = 3;
        public const int NO_PROFILE = -1;
        private const string FILEVER = "0.11";

        private const string FILENAME = "m.dat";

        /// <summary>
        /// NO_PROFILE is -1, so Data must not be read until a profile index from 0 to
        /// PROFILE_AMOUNT-1 has been chosen.
        /// </summary>
        public static int CurrProfileIndex = NO_PROFILE;

        /// <summary>
        /// Current file being used for saving and loading
        /// </summary>
        private static JSONNode _data;
        /// <summary>
        /// Current profile being used for saving and loading
        /// </summary>
        public static JSONNode Data {
            // Loads the file lazily, on the first access to either property.
            get {
                if(_data == null) {
                    LoadFile();
                }
                return _data["profile"][CurrProfileIndex];
            }
            private set {
                _data = value;
            }
        }

        /// <summary>
        /// Root element of the profile file, containing the array of all profile data.
        /// </summary>
        public static JSONNode DataRoot {
            get {
                if(_data == null) {
                    LoadFile();
                }
                return _data;
            }
            private set {
                _data = value;
            }
        }

        /// <summary>
        /// Flush the data it has in the memory to save to the file.
        /// </summary>
        public static void CommitWrite() {
            if(_data == null) {
                return;
            }
            // Overwrites the whole file with the encrypted JSON of every profile. Doing nothing
            // when _data is null means an unloaded state never wipes an existing save.
            File.WriteAllText(Application.persistentDataPath + "/" + FILENAME, EncryptionManager.Encrypt(_data.ToJSON(0)));
        }

        /// <summary>
        /// Load the the save otherwise make an empty one with default values
        /// </summary>
        private static void LoadFile() {
            if(File.Exists(Application.persistentDataPath + "/" + FILENAME)) {

                // If decryption fails, the file is deleted and replaced by a fresh one with empty
                // profiles, so all saved progress is lost.
                try {
                    //Decoding may except
                    _data = JSON.Parse(EncryptionManager.Decrypt(File.ReadAllText(Application.persistentDataPath + "/" + FILENAME)));
                } catch(CryptographicException) {
                    //Probably the file is compromised as the hash doesn't match.
                    File.Delete(Application.persistentDataPath + "/" + FILENAME);
                    InitializeFile();
                }

                // Save files from older format versions are discarded. The file is deleted and, on
                // the reload, the missing file gets replaced with a freshly initialized one. Saves
                // at any other unknown version are kept as they are.
                if(_data["ver"].Value.Equals("0.1")
                    || _data["ver"].Value.Equals("0.2")
                    || _data["ver"].Value.Equals("0.3")
                    || _data["ver"].Value.Equals("0.4")
                    || _data["ver"].Value.Equals("0.5")
                    || _data["ver"].Value.Equals("0.6")
                    || _data["ver"].Value.Equals("0.7")
                    || _data["ver"].Value.Equals("0.8")
                    || _data["ver"].Value.Equals("0.9")
                    || _data["ver"].Value.Equals("0.10")) {
                    File.Delete(Application.persistentDataPath + "/" + FILENAME);
                    _data["ver"] = FILEVER;
                    LoadFile();
                }
            } else {
                InitializeFile();
            }
        }
        /// <summary>
        /// Create a new empty save file with default values.
        /// </summary>
        private static void InitializeFile() {
            _data = new JSONClass();
            _data["ver"] = FILEVER;
            _data["guid"] = Guid.NewGuid().ToString();
            _data["profile"] = new JSONArray();
            // Fills every profile slot with an empty object, so indexing any slot from 0 to
            // PROFILE_AMOUNT-1 returns a node.
            for(int i = 0; i < PROFILE_AMOUNT; i++) {
                _data["profile"][i] = new JSONClass();
            }
            CommitWrite();

        }
    }

}
