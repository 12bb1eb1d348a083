//! \brief Return type (IReusable) that require a default constructor
//! 
public delegate T InitReusableDelegate<T>();
