/*
 * Adds nothing to ThirdPersonController; it only gives that class a separate component type.
 */
using UnityEngine;

public class myThirdPersonController : ThirdPersonController
{
}
