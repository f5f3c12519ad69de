using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to change the color of a material in various
/// groupings of 3D meshes.
/// </summary>
public class Alvadex_MeshColorChanger : MonoBehaviour
{
    /// <summary>
    /// Material to change the color of
    /// </summary>
    public Material MaterialToChange;

    [Header("List of Meshes")] [Space(5)]
    /// <summary>
    /// List of meshes containing the to-be-updated materials
    /// </summary>
    public GameObject[] Meshes;

    [Space(5)]
    [Header("Color Associations")]
    /// <summary>
    /// List of color associations to get
    /// </summary>
    public CoupleRecord[] ColorAssociation;

    private bool madeCopy;

    [System.Serializable]
    public class CoupleRecord
    {
        public int ID;
        public Color Color;
    }

    /// <summary>
    /// Public function to set a given color to the list of meshes
    /// </summary>
    /// <param name="index"></param>
    public void SetColor(int index)
    {
        // A fresh copy is made on each call, so the assigned asset itself is never edited here.
        Material material = new Material(MaterialToChange);
        // Magenta stays when no record matches the ID. With duplicate IDs, the first match wins.
        Color color = Color.magenta;
        for (int i = 0; i < ColorAssociation.Length; i++)
        {
            if (ColorAssociation[i].ID == index)
            {
                color = ColorAssociation[i].Color;
                break;
            }
        }
        material.color = color;

        for (int i = 0; i < Meshes.Length; i++)
        {
            if (Meshes[i] != null)
            {
                // Each non-null entry needs a Renderer, otherwise ren is null and the next line
                // throws.
                Renderer ren = (Renderer)Meshes[i].GetComponent(typeof(Renderer));
                Material[] mats = ren.sharedMaterials;
                for (int j = 0; j < mats.Length; j++)
                {
                    // Matching by instance ID replaces only slots holding exactly the current
                    // material.
                    if (mats[j] != null && mats[j].GetInstanceID() == MaterialToChange.GetInstanceID())
                    {
                        mats[j] = material;
                    }
                }
                // sharedMaterials returns a copy of the array, so it must be assigned back.
                ren.sharedMaterials = mats;
            }
        }
        // Later calls must find this copy in the slots, so it becomes the new match target; the
        // previous copy made here is no longer used.
        if (madeCopy) Destroy(MaterialToChange);
        MaterialToChange = material;
        madeCopy = true;
    }
}
