[System.Serializable]
public class VehiculePartProgression
{
    public int CurrentLevel = 0;
    /// <summary>
    /// Either flag alone counts as built for IsVehiclePartBuilt.
    /// </summary>
    public bool IsBuilded = false;  // if he is placed on the vehicule and full power charged
    public bool IsPlacedOnVehicule = false; // if he is placed on the vehicule and not being charged
    public PersistentTimer UpgradeTimer = new PersistentTimer("VehiculePartProgressionTimer");
}
