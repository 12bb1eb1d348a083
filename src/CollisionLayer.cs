/*
 * Bit flags for collision layers that combine into masks through the Flags attribute; bit six is
 * unassigned, so World uses bit seven.
 */
using System;

[Flags]
public enum CollisionLayer
{
	Characters					= 1 << 0,	//! Layer definition ------------
	Jellies						= 1 << 1,
	JellyGroups					= 1 << 2,
	Objects						= 1 << 3,
	Foreground					= 1 << 4,
	Background					= 1 << 5,
	World						= 1 << 7,
	JellyPassthrough			= 1 << 8,
	BlockingObjects				= 1 << 9,
	CollectibleObjects			= 1 << 10,
	JellyBehaviourObjects		= 1 << 11,
	ClimbableObjects			= 1 << 12,
	MovingPlatforms				= 1 << 13
}
