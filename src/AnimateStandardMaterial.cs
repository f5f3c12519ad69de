using UnityEngine;

/// <summary>
/// Lets animate a solid color Standard shader material.
/// </summary>
public class AnimateStandardMaterial : MonoBehaviour
{
    public Material material;

    [Range(0f, 1f)]
    public float Metallic;

    [Range(0f, 1f)]
    public float Smoothness;

    [Range(0, 99)]
    public float EmissionIntensity;

    public Color EmissionColor;

    public Color AlbedoColor;

    [HideInInspector, SerializeField]
    private Material _prevMaterial;

    /// <summary>
    /// Runs only in the editor outside play mode. No material, or a shader other than "Standard",
    /// clears the material. The fields are read back only when a different material is assigned, so later
    /// inspector edits are not overwritten.
    /// </summary>
    private void OnValidate()
    {
        if (!Application.isPlaying)
        {
            if (material == null || !material.shader.name.Equals("Standard"))
            {
                material = null;
                return;
            }

            if (material != _prevMaterial)
            {
                _prevMaterial = material;

                Metallic = material.GetFloat("_Metallic");
                Smoothness = material.GetFloat("_Glossiness");
                // Intensity is not stored on the material, so it restarts at 1 and the emission
                // colour read back is used as is.
                EmissionIntensity = 1f;
                AlbedoColor = material.GetColor("_Color");
                EmissionColor = material.GetColor("_EmissionColor");
            }

        }
    }

    private void Start()
    {
        var renderers = (Renderer[])FindObjectsOfType(typeof(Renderer));

        // Every renderer sharing the asset gets this copy, and later changes write to the copy,
        // never to the asset itself.
        var newMaterial = new Material(material);
        newMaterial.name = newMaterial.name + "_1";
        newMaterial.SetColor("_Color", AlbedoColor);
        newMaterial.SetFloat("_Metallic", Metallic);
        newMaterial.SetFloat("_Glossiness", Smoothness);
        // Emission is driven only when the source has _EMISSION enabled; e.g. colour (1, 0.5, 0)
        // at intensity 2 gives (2, 1, 0).
        if (material.IsKeywordEnabled("_EMISSION"))
        {
            // Emission
            newMaterial.EnableKeyword("_EMISSION");
            newMaterial.SetColor("_EmissionColor", EmissionColor * EmissionIntensity);
        }

        foreach (Renderer renderer in renderers)
        {
            if (renderer.sharedMaterial == material)
            {
                renderer.sharedMaterial = newMaterial;
            }
        }
        material = newMaterial;
    }

    private void Update()
    {
        // Applied every frame, so animated or inspector changes show at once.
        material.SetColor("_Color", AlbedoColor);
        material.SetFloat("_Metallic", Metallic);
        material.SetFloat("_Glossiness", Smoothness);
        if (material.IsKeywordEnabled("_EMISSION"))
        {
            // Emission
            material.EnableKeyword("_EMISSION");
            material.SetColor("_EmissionColor", EmissionColor * EmissionIntensity);
        }
    }
}
