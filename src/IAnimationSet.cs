using UnityEngine;


//!
//! \brief     Animation set interface
//!            Dynamically create and manage a set of animations
//!
public interface IAnimationSet
{
	//! \brief Add animations to the target animation system
	//! \param[in] animation Animation system to setup
	//! 
	void AddClips(ref Animation animation);
}
