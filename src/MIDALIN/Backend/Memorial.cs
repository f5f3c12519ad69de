/*
 * Keeps the profile's local memorial: records are appended to the "defunct" list with an alive
 * flag, and the profile is committed after each add. AddDefunct marks a named fallen character
 * dead; AddRetiredAdventurer marks a record from Leaderboard alive.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using MIDALIN.Backend;
using MIDALIN.Entity;

namespace MIDALIN.Backend
{
	public class Memorial: MonoBehaviour
	{
		public CharacterController charCtrl;
		public InputField charaName;
		public Button[] BtnsToValidate;

		public void AddDefunct()
		{
			if (charaName.textComponent.text.Equals(string.Empty))
				return;

			// Local memorial
			JSONNode jCharacter = charCtrl.SerializeForLeaderboard();
			jCharacter["name"] = charaName.textComponent.text;
			jCharacter["alive"] = new JSONData(false);
			ProfileManager.Data["defunct"].Add(jCharacter);
			ProfileManager.CommitWrite();
			
			charaName.text = string.Empty;
		}

        public void AddRetiredAdventurer(JSONNode jCharacter)
        {
            // Local memorial
            jCharacter["alive"] = new JSONData(true);
            ProfileManager.Data["defunct"].Add(jCharacter);
            ProfileManager.CommitWrite();
        }
	}
}
