/*
 * Ground marker whose multiplier PlayerMovement applies to its target walking speed.
 */
using UnityEngine;

public class AddVariables : MonoBehaviour
{
    [SerializeField]public float walkSpeedModifier =0.5f;
}
