/*
 * Unity MonoBehaviour component that declares the Start and Update lifecycle methods.
 */
using UnityEngine;

public class RequestDependencyParameter : MonoBehaviour 
{
	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}
}
