/*
 * Adds no members to the Bloblin visual reference.
 */
using UnityEngine;
 
public class BouldronVisualReference : BloblinVisualReference
{
}
