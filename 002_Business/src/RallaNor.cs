/// <summary>
/// The statements MessageRepository runs on the message tables (DSMessage, DSMessageUser).
/// Values are bound by position, in the order the repository adds them.
/// </summary>
internal enum enmRallaNorSQL
{
	MessageDSMessage,
	MessageDSMessageSendToUsers,
	MessageDSMessageQueueCounter,
	MessageDSMessageUserDelete,
	MessageDSMessageStatusUpdate
}

internal static class RallaNorSQLFetcher
{
	public static string SELECT(enmRallaNorSQL statement)
	{
		switch (statement)
		{
			case enmRallaNorSQL.MessageDSMessage:
				return "insert into DSMessage (MessageID, MessageCounter, ActivityTime, Subject, MessageBody, UserName) values (?, ?, ?, ?, ?, ?)";
			case enmRallaNorSQL.MessageDSMessageSendToUsers:
				return "insert into DSMessage (MessageBody, UserName) values (?, ?)";
			case enmRallaNorSQL.MessageDSMessageQueueCounter:
				return "update DSMessage set MessageCounter = 0 where MessageCounter is null";
			case enmRallaNorSQL.MessageDSMessageUserDelete:
				return "delete from DSMessageUser where MessageID = ? and UserID = ?";
			default:
				return "update DSMessageUser set IsRead = 'Y' where UserID = ?";
		}
	}
}

/// <summary>
/// The element of one message in the exported message list.
/// </summary>
internal static class RallaNorElement
{
	public static readonly string Message = "Message";
}

/// <summary>
/// The attributes of an exported message, under the names the client's NotificationItem reads.
/// </summary>
internal static class RallaNorDescriptor
{
	public static readonly string MessageDescriptor = StringTable.aip(-20677640);
	public static readonly string MessageID = StringTable.aip(-20677792);
	public static readonly string Type = StringTable.aip(-20677706);
	public static readonly string Read = StringTable.aip(-20681999);
	public static readonly string Subject = StringTable.aip(-20677803);
	public static readonly string Body = StringTable.aip(-20677817);
	public static readonly string User = StringTable.aip(-20677723);
	public static readonly string Date = StringTable.aip(-20677677);
	public static readonly string Entity = StringTable.aip(-20677738);
	public static readonly string EntityType = StringTable.aip(-20677758);
	public static readonly string EntityInfo = "EntityInfo";
}
