/*
 * Data for the rock clapper, identical to MagmaClapperData with no additions.
 */
using BelmeZa;

public class RockClapperData : MagmaClapperData
{

}
