/*
 * Declares a Unity MonoBehaviour component whose class body has no members.
 */
using UnityEngine;

namespace MIDALIN
{
	public class RemoteController : MonoBehaviour {
	}
}
