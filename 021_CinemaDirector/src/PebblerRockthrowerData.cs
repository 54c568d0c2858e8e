/*
 * Adds the list of hit FX colors that the rock thrower passes to each rock.
 */
using System.Collections.Generic;

public class PebblerRockthrowerData : DynamiteScurrierData {

    public List<FXColor> m_HitFXColors;
}
