using System;
using UnityEngine;


/// <summary>
/// Use PunRPC to flag methods as remote-callable.
/// </summary>
public class PunRPC : Attribute
{
}
