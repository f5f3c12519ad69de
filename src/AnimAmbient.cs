/*
 * Mirrors the scene's ambient light and fog into public fields and writes those fields back to
 * RenderSettings every frame while active, so editing or animating the fields drives the scene
 * lighting. Start first copies the current scene values, so enabling the component changes nothing
 * until a field moves.
 */
using UnityEngine;

public class AnimAmbient : MonoBehaviour
{
    public Color ambientColor;
    public float ambientIntensity;
    public Color fogColor;
    public float fogDensity;

    private bool isActive = true;

    public void SetAmbientColor(Color color)
    {
        // Sets both the field and RenderSettings, so the next Update keeps the new colour instead
        // of reverting it.
        RenderSettings.ambientLight = ambientColor = color;
    }

    public void SetAmbientIntensity(float intensity)
    {
        RenderSettings.ambientIntensity = ambientIntensity = intensity;
    }

    private void Reset()
    {
        ambientColor = RenderSettings.ambientLight;
        ambientIntensity = RenderSettings.ambientIntensity;
        fogColor = RenderSettings.fogColor;
        fogDensity = RenderSettings.fogDensity;
    }

    void Start()
    {
        ambientColor = RenderSettings.ambientLight;
        ambientIntensity = RenderSettings.ambientIntensity;
        fogColor = RenderSettings.fogColor;
        fogDensity = RenderSettings.fogDensity;
    }

    // Update is called once per frame
    void Update()
    {
        // While inactive, the fields can still change but the scene keeps its last values.
        if (isActive)
        {
            RenderSettings.ambientLight = ambientColor;
            RenderSettings.ambientIntensity = ambientIntensity;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogColor = fogColor;
        }
    }

    public void Toggle()
    {
        isActive = !isActive;
    }

    public void SetActive(bool active)
    {
        isActive = active;
    }
}
