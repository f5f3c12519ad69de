/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using System.Xml.Serialization;

using Fungus;
using UnityEngine;

public class CameraInputControllerTmp : MonoBehaviour
{	
}
