/*
 * Declares the class Util_Exception with no fields or methods.
 */
using UnityEngine;

public class Util_Exception
{
	
}
