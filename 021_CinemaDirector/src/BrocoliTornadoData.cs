/*
 * Data type for the Brocoli Tornado power; it adds nothing to PowerData.
 */
using UnityEngine;


public class BrocoliTornadoData: PowerData
{
	public BrocoliTornadoData ()
	{

	}

}
