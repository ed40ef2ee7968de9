/*
 * Lists the two tax kinds; electricity, being first, is the default.
 */
using UnityEngine;

public enum TaxType
{
    electricity,
    rent,
}
