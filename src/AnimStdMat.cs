/*
 * Exposes a Standard-shader material's metallic, smoothness, albedo and emission values as fields
 * that can be animated at runtime. In the editor, OnValidate clears any non-Standard material and
 * loads the fields from each newly assigned one. Awake clones the material with the field values
 * and swaps the clone into scene renderers using that material's name. Update then writes the
 * fields to the clone every frame, so Awake must run first and the source asset stays unchanged.
 */
using UnityEngine;

public class AnimStdMat : MonoBehaviour {
	public Material material;
	Material tmpMat;

	[Range (0, 1)]
	public float Metallic;

	[Range (0, 1)]
	public float Smoothness;

    [Range(0, 99)]
    public float EmissionIntensity;

    public Color EmissionColor;

    public Color AlbedoColor;
    
    [HideInInspector, SerializeField]
    Material _prevMaterial;

    void OnValidate()
    {
        if (!Application.isPlaying)
        {
            if(material == null || !material.shader.name.Equals("Standard"))
            {
                material = null;
            }
            else
            {
                if (material != _prevMaterial)
                {
                    _prevMaterial = material;

                    Metallic = material.GetFloat("_Metallic");

                    Smoothness = material.GetFloat("_Glossiness");

                    // With intensity 1, the product EmissionColor * EmissionIntensity in Awake
                    // reproduces the material's own emission color.
                    EmissionIntensity = 1;

                    AlbedoColor = material.GetColor("_Color");

                    EmissionColor = material.GetColor("_EmissionColor");


                }
            }
        }     
    } 	

	void Awake () {
		Renderer[] renderers = (Renderer[])FindObjectsOfType (typeof(Renderer));

		Material newMat = new Material (material);

		newMat.name = newMat.name + "_1";
	
	    newMat.SetColor("_Color", AlbedoColor);

		newMat.SetFloat ("_Metallic", Metallic);

		newMat.SetFloat ("_Glossiness", Smoothness);

		if (material.IsKeywordEnabled("_EMISSION")) {
			newMat.EnableKeyword ("_EMISSION");
			newMat.SetColor ("_EmissionColor", EmissionColor * EmissionIntensity);
		}

       

		foreach (Renderer r in renderers) {
			for (int i = 0; i < r.sharedMaterials.Length; i++) {
                
                    if (r.sharedMaterials[i] != null)
                    {
                        // Matching is by name, so another material with the same name is replaced
                        // too. Because of the break, only the first matching slot on each renderer
                        // is swapped.
                        if (r.sharedMaterials[i].name == material.name)
                        {
                            // sharedMaterials returns a copy, so the edited array must be assigned
                            // back.
                            Material[] tmpMatArray = r.sharedMaterials;

                            tmpMatArray[i] = newMat;

                            r.sharedMaterials = tmpMatArray;

                            break;
                        }
                    }
                
			}
		}
        
       tmpMat = newMat;
    }
	
	void Update () {
	    tmpMat.SetColor("_Color", AlbedoColor);
     
		tmpMat.SetFloat ("_Metallic", Metallic);

		tmpMat.SetFloat ("_Glossiness", Smoothness);

		// Emission is written only when the clone received the keyword in Awake, which happens
		// only if the source material had emission enabled.
		if (tmpMat.IsKeywordEnabled("_EMISSION")) {
			tmpMat.EnableKeyword ("_EMISSION");
			tmpMat.SetColor ("_EmissionColor", EmissionColor * EmissionIntensity);
		}

	}
}
