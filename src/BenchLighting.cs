using UnityEngine;

public class BenchLighting : MonoBehaviour
{

    public GameObject bench;
    public string keyPress;
    private bool benchOn = true;
    
    void Update()
    {
        // Toggle the bench state on key press
        if (Input.GetKeyDown(keyPress)) {
            benchOn = !benchOn;
        }

        // Activate bench
        if (benchOn && !bench.activeInHierarchy) {
            bench.SetActive(true);
        }
        // Deactivate bench
        else if (!benchOn && bench.activeInHierarchy) {
            bench.SetActive(false);
        }
    }
}
