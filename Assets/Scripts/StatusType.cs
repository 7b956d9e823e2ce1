/*
 * Integer-backed states, 0 to 6, that code assigns to a Ficha's status field.
 */
using System;

[Serializable]
public enum StatusType : int {
	esperando = 0,
	colocada = 1,
	flotando = 2,
	free = 3,
	swapping = 4,
	tutorial = 5,
	hint = 6
}
