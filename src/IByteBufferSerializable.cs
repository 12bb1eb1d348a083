//! \brief Byte Buffer Serializable object
//!        Reads/writes to fixed buffers with a offset and length
//! 
public interface IByteBufferSerializable
{
	/// \brief
	/// Write object data to the buffer
	/// 
	/// \param buffer Buffer to write to
	/// \param offset Buffer offset
	/// \param length Buffer length
	/// 
	/// \return Successful
	/// 
	bool WriteBuffer(byte[] buffer, int offset, int length);


	/// \brief
	/// Read object data from the given buffer
	/// 
	/// \param buffer Buffer to read from
	/// \param offset Buffer offset
	/// \param length Buffer length
	/// 
	/// \return Successful
	/// 
	bool ReadBuffer(byte[] buffer, int offset, int length);


	/// \brief
	/// Calculate the expected buffer size
	/// 
	/// \return Size
	/// 
	int CalculateRequiredBufferSize();
}
