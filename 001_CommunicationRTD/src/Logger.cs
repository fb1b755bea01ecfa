/*
 * Holds a static list of texts and a static Add method.
 */
using UnityEngine;
using System.Collections.Generic;

public class Logger 
{
	public static List<string> texts = new List<string>();
	
	public static void Add(string text)
	{
    }

}
