/*
 * String constants for the Cell and ClimbPoint tag names.
 */
using UnityEngine;

public class Tags : MonoBehaviour
{
    public const string Cell = "Cell";
    public const string ClimbPoint = "ClimbPoint";
}
