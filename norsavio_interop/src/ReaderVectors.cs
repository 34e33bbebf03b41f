using System;

// The vectors of readers and log metadata; like the filter vectors, each is a native list of the
// wrappers it holds (SwigVector).

public class ILogReaderVector_t : SwigVector<ILogReader> {
  /// <summary>
  /// Wraps an existing native vector, and cMemoryOwn decides whether Dispose deletes it.
  /// </summary>
  internal ILogReaderVector_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  /// <summary>
  /// Creates a new, empty native vector owned by this wrapper.
  /// </summary>
  public ILogReaderVector_t() : this(norsavio_interopPINVOKE.new_Vector<ILogReader>(), true) {}
}

public class ActiveAttributesVect_t : SwigVector<ContextAttribValRef> {
  internal ActiveAttributesVect_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public ActiveAttributesVect_t() : this(norsavio_interopPINVOKE.new_Vector<ContextAttribValRef>(), true) {}
}

public class ActiveAttributeValuesVect_t : SwigVector<BinLogContextValue> {
  internal ActiveAttributeValuesVect_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public ActiveAttributeValuesVect_t() : this(norsavio_interopPINVOKE.new_Vector<BinLogContextValue>(), true) {}
}

public class BinLogSourceDefVector_t : SwigVector<BinLogSourceDefinition> {
  /// <summary>
  /// LogReader.registered_sources returns this vector, owning its native object.
  /// </summary>
  internal BinLogSourceDefVector_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public BinLogSourceDefVector_t() : this(norsavio_interopPINVOKE.new_Vector<BinLogSourceDefinition>(), true) {}
}

public class CryptoKeyIdVect_t : SwigVector<CryptoKeyId> {
  /// <summary>
  /// LogReaderContext.keyed_crypto_key_ids returns this vector, owning its native object.
  /// </summary>
  internal CryptoKeyIdVect_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public CryptoKeyIdVect_t() : this(norsavio_interopPINVOKE.new_Vector<CryptoKeyId>(), true) {}
}

public class PropertyVect_t : SwigVector<Property> {
  internal PropertyVect_t(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) {}
  public PropertyVect_t() : this(norsavio_interopPINVOKE.new_Vector<Property>(), true) {}
}
