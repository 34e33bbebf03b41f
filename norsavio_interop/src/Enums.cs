/// <summary>
/// Kind of a record. The callers spell each kind several ways; the names of one kind share its
/// value. User messages are 2.
/// </summary>
public enum EMsgType {
  eMsgType_BinLogCtrlMsg = 0,
  eMsgType_BinLogCorruptMsg = 1,
  eMsgCorruption = 1,
  eMsgType_BinLogUserMsg = 2,
  USER_MESSAGE = 2,
  eMsgUserType = 2,
  eMsgType_User = 2,
  eMsg_User = 2,
  E_MsgTypeUser = 2,
}

/// <summary>
/// Kind of a control record.
/// </summary>
public enum ECtrlMsgType {
  eCMTYPE_HEADER_ENTRY = 0,
  eCMTYPE_ADD_TOPIC = 1,
  eCMTYPE_ADD_CONTEXT_ATTRIB = 2,
}

/// <summary>
/// Subtype of a user message, in the order FilterConfigDlg lists them (Start ... Dtor).
/// </summary>
public enum EUserMsgSubtype {
  eUserMsgSubtype_MsgStartTrace = 0,
  STARTTRACING = 0,
  eUserMsgSubtype_MsgStopTrace = 1,
  STOPTRACING = 1,
  eUserMsgSubtype_Note = 2,
  NOTE = 2,
  eUserMsgSubtype_Warning = 3,
  WARNING = 3,
  eUserMsgSubtypeWarning = 3,
  E_UserMsgSubTypeWarning = 3,
  eUserMsgSubtype_Error = 4,
  ERRORC = 4,
  eUserMsgSubtypeError = 4,
  E_UserMsgSubTypeError = 4,
  eUserMsgSubtype_Assert = 5,
  ASSERT = 5,
  eUserMsgSubtype_EnterScope = 6,
  ENTERSCOPE = 6,
  METHOD_BEGIN = 6,
  eUserMsg_EnterScope = 6,
  eUserMsgSubtype_ExitScope = 7,
  EXITSCOPE = 7,
  METHOD_END = 7,
  eUserMsg_ExitScope = 7,
  eUserMsgSubtype_Constructor = 8,
  OBJECTCREATION = 8,
  OBJECT_CONSTRUCT = 8,
  eUserMsgSubtype_Destructor = 9,
  OBJECTDESTRUCTION = 9,
  OBJECT_DESTRUCT = 9,
  // A create/destroy pair the viewer searches between, apart from object construction.
  TOPIC_MESSAGE_CREATE = 10,
  TOPIC_MESSAGE_DESTROY = 11,
}

/// <summary>
/// Type of a context attribute's values. The string kinds are shown as text, the others as
/// numbers (uint64_value).
/// </summary>
public enum EContextAttributeType {
  contexttype_invalid = 0,
  BIN_LOG_CONTEXT_ATTRIBUTE_STRING = 1,
  CONTEXT_VALUE_STD_STRING = 1,
  ECAT_STRING = 1,
  STRING = 1,
  eCATypeString = 1,
  kString = 1,
  // A literal string kept apart from the record.
  kStringIndirect = 2,
  // The name of one of an enum's values.
  kStringIndirectData = 3,
  eCATypeConvEntryType = 3,
  BIN_LOG_CONTEXT_ATTRIBUTE_UUID = 4,
  BIN_LOG_CONTEXT_ATTRIBUTE_LABELED_UUID = 5,
  BIN_LOG_CONTEXT_ATTRIBUTE_POINTER = 6,
  CONTEXT_VALUE_VOID_POINTER = 6,
  eContextAttributeType_Id = 6,
  eContextAttrType_Int8 = 7,
  eContextAttrType_Int16 = 8,
  BIN_LOG_CONTEXT_ATTRIBUTE_INT32 = 9,
  eContextAttrType_Int32 = 9,
  BIN_LOG_CONTEXT_ATTRIBUTE_INT64 = 10,
  eContextAttrType_Int64 = 10,
  BIN_LOG_CONTEXT_ATTRIBUTE_UINT32 = 11,
  BIN_LOG_CONTEXT_ATTRIBUTE_UINT64 = 12,
}
