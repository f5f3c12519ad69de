/*
 * Runs once on Awake, taking the text of the first command in the flowchart's "start1" block as
 * the key for EncryptionManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MIDALIN.Backend
{
public class Bootstrapper : MonoBehaviour {
	public Fungus.Flowchart flowchart;

	// Use this for initialization
	void Awake () {
		var block = flowchart.FindBlock("start1");

		var commandList = block.commandList;

		// The first command must be a Fungus Comment; otherwise the cast yields null and reading
		// commentText throws.
		var command = commandList[0] as Fungus.Comment;

		var key = command.commentText;

		EncryptionManager.SetKey(key);
	}
}
}
