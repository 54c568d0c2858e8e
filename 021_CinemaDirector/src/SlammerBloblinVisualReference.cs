using UnityEngine;

/* Bloblin specific visual reference...
*/
public class SlammerBloblinVisualReference : EnemyVisualReference
{
    #region Fields
    #endregion
}
