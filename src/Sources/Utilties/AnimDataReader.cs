/*
 * Declares AnimEventData, a class with no fields or methods.
 */
using UnityEngine;


namespace CalriVex
{
    public class AnimEventData
    {
        
    }
}
