using UnityEngine;


//! 
//! \brief     Custom collider owner type -
//!            update and communicate with Physics system
//!
public interface IColliderOwner
{
	//! \brief Get the processed collider
	//!
	ICollider Collider { get; }


	//! \brief Transform position of the unprocessed collider
	//! In case of parent collider, all child colliders will be
	//! position relative to their parent
	//! \param[in] position New world position
	//! 
	void ColliderMovedToPosition(Vector2 position);


	//! \brief Notified of collision with collider and owner
	//! \param[in] owner The owner of the collider
	//! \param[in] direction Direction of the collision
	//! 
	void OnCollide(IColliderOwner owner, Vector2 direction);
}
