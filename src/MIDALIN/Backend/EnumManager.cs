/*
 * Reads named enumerations from a decrypted text resource on the first lookup, caches them, and
 * returns clones by name or by id. Both Get overloads start the load while the cache is still
 * null, so no separate setup call is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

namespace MIDALIN.Backend
{
    public class EnumManager
    {
        private static Dictionary<string, CustomEnum> _enumerations = null;

        public static CustomEnum Get(string key)
        {
            if(_enumerations == null)
                LazyImport();

            // Names are stored lowercased, so lookup ignores case. A missing name returns null,
            // and a match returns Clone(false) of the cached entry, not the entry itself.
            return _enumerations.ContainsKey(key.ToLower()) ? _enumerations[key.ToLower()].Clone(false) : null;
        }

        public static CustomEnum Get(int key)
        {
            if(_enumerations == null)
                LazyImport();

            // Linear scan of the cached values: the first entry whose Id matches is used, and null
            // comes back when none does.
            CustomEnum found = _enumerations.FirstOrDefault(e => e.Value.Id == key).Value;
            return found != null ? found.Clone(false) : null;
        }

        private static void LazyImport()
        {
            using (StringReader file = new StringReader(EncryptionManager.DecryptTextAssetResource("JQS/Enumerations")))
            {
                string line;
                _enumerations = new Dictionary<string, CustomEnum>();
                // Each block starts with an id=name header, such as 4=WeaponReach. Reading stops
                // at the end of the text or at a blank line, and a repeated name replaces the
                // earlier block.
                while ((line = file.ReadLine()) != null && line != string.Empty)
                {
                    int enumId = int.Parse(line.Split('=')[0]);
                    string enumName = line.Split('=')[1];

                    // The line after each header is read and discarded.
                    file.ReadLine();

                    Dictionary<int, string> enumOptions = new Dictionary<int, string>();
                    while ((line = file.ReadLine()) != "</>")
                    {
                        // Only the text between the first and second '=' is kept, so an equals
                        // sign inside a label is written as <eq>: 2=a<eq>b maps 2 to a=b.
                        enumOptions[int.Parse(line.Split('=')[0])] = line.Split('=')[1].Replace("<eq>", "=");
                    }

                    _enumerations[enumName.ToLower()] = new CustomEnum(enumId, enumName, enumOptions);
                }
            }
        }
    }
}
