/*
 * Float division and power helpers; Divide throws a UnityException instead of returning infinity
 * for a zero divisor.
 */
using UnityEngine;

public class FungusMath : MonoBehaviour
{
    public float Divide(float dividend, float divisor){
        if(divisor == 0){
            throw new UnityException("Divisor is Zero");
        }
        return dividend/divisor;
    }

    public float Pow(float fBase, float fExponent){
        return Mathf.Pow(fBase, fExponent);
    }
}
