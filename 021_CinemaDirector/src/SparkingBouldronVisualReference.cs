using UnityEngine;

/* Sparking Boulder specific visual reference...
 */
public class SparkingBouldronVisualReference : LavaBloblinVisualReference
{
    #region Fields
    #endregion
}
