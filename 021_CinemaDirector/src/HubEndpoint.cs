/*
 * Holds a hub endpoint read from JSON: its URL and a list of key/value parameters, which FormData
 * turns into a form for posting. FromJson reads params only when the endpoint string is non-empty,
 * and skips entries that fail to read.
 */
using UnityEngine;
using System.Collections.Generic;
using BestHTTP;
using BelmeZa;
using I2.Loc.SimpleJSON;

public class HubEndpoint
{
	public string m_EndpointUrl;
	public KeyValuePair<string, string>[] m_Params;
	
	public static HubEndpoint FromJson(JSONNode aJson)
	{
		HubEndpoint hubEndpoint = new HubEndpoint();
		
		string url = (string) aJson["endpoint"];
		if(!string.IsNullOrEmpty(url))
		{
			hubEndpoint.m_EndpointUrl = url;
			
			JSONNode paramsJson = aJson["params"];
			if(paramsJson != null)
			{
				JSONArray paramsArray = paramsJson.AsArray;
				if(paramsArray != null)
				{
					int paramsLength = paramsArray.Count;
					var parameters = new List<KeyValuePair<string,string>>();
					for(int i = 0; i < paramsLength; i++)
					{
						try
						{
							parameters.Add(new KeyValuePair<string, string>((string) paramsArray[i]["key"], (string) paramsArray[i]["value"]));	
						} 
						catch{}
					}
					hubEndpoint.m_Params = parameters.ToArray();
				}
			}
		}
		
		return hubEndpoint;
	}

	public WWWForm FormData
	{
		get
		{
			// When the token manager's fake-URL flag is set, no form is built and null is
			// returned; null params give an empty form.
			if (MonoSingleton<LegoIdManager>.Instance.m_FakeUrl) return null;
			WWWForm formData = new WWWForm();
			foreach(var parameter in m_Params ?? new KeyValuePair<string, string>[0])
			{
				formData.AddField(parameter.Key, parameter.Value);
			}
			return formData;
		}
	}
}
