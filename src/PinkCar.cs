/*
 * Car with no behavior beyond the base Car class.
 */
using UnityEngine;

public class PinkCar : Car
{
}
