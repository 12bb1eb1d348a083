using UnityEngine;


//! 
//! \brief     Interface definition for an ICollider
//!            used to check for collisions between things.
//!
public interface ICollider
{
	// Functions
	bool		Collides(Rect bounds);
	/// <summary>
	/// The overloads test either a rectangle or a single point against this collider.
	/// </summary>
	bool		Collides(Vector2 point);
	float			CollisionDisplacement(Rect bounds, Vector2 direction);


	// Properties
	IColliderOwner	Owner { get; set; }			//!< ICollider owner
	Vector2			Position { get; set; }			//!< World Position

	//! @brief Adjust Collider Velocity will be view as speed this frame
	Vector2			Velocity { get; set; }
	Vector2			ExternalVelocity { get; set; }
	Vector2			TmpVelocity { get; set; }
	Vector2			TmpPosition { get; set; }		//! Temp position
	ICollider		Parent { get; set; }			//!< Parent ICollider
	Vector2			LocalPosition { get; set; }		//!< offset from owners transform
	Rect			LocalBounds { get; set; }
	/// <summary>
	/// Bounds has no setter, so set LocalBounds instead.
	/// </summary>
	Rect			Bounds { get; }
	/// <summary>
	/// Both properties take CollisionLayer flags, so a single value can hold several layers joined
	/// with OR.
	/// </summary>
	CollisionLayer	Layer { get; set; }
	CollisionLayer	LayerMask { get; set; }
	bool			Active { get; set; }
	CollisionDirection CollisionDirection { get; set; }		//!< the direction of collision because not all collemntion can be ways

	/// <summary>
	/// These three calls take the other collider as their only argument and apply to that specific
	/// instance.
	/// </summary>
	void			IgnoreCollider(ICollider collider);
	void			StopIgnoreCollider(ICollider collider);
	bool			IsColliderIgnored(ICollider collider);
}
