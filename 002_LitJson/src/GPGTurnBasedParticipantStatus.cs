/// <summary>
/// Participant states where Unknown is -1, so NotInvited starts at zero.
/// </summary>
public enum GPGTurnBasedParticipantStatus
{
	Unknown = -1,
	NotInvited,
	Invited,
	Joined,
	Declined,
	Left,
	Finished,
	Unresponsive
}
