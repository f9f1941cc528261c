public enum CursorType
{
	none = 0,
	normal,
	select,
	orbit,
	pan,
	zoom,
	weblink,
	grid,
	pickArea,
	pickCell
};

public enum DialogAction
{
	None,
	Resize,
	Close
};

/// <summary>
/// These are bit flags meant to be combined. Declaration order is not bit order (0x800 comes before
/// 0x400), so pick a new flag's value from the unused bits, not from its position.
/// </summary>
public enum DialogBehaviour
{
	ClosesOnLostFocus				= 0x001, ///< the dialog can be closed by clicking outside the screen
	CloseOnLostFocusDontUseEvent 	= 0x002, ///< the dialog is closed while clicking outside the screen, the doesn't protect against other dialogs to use the mouse event
	CanBeDragged 					= 0x004, ///< the dialog can be dragged with the mouse
    IsModal                         = 0x008, ///< you cant use other controls while this dialog is displayed
    KeepsCursorLocked               = 0x010, ///< when the cursor is locked, this dialog isn't closed while clicking outside the screen, it only unlocks the cursor and set it as unlocked
    AutoResizes                     = 0x020, ///< this will automatically resize the dialog to fit the content size
    FadesIn                         = 0x040, ///< this will make the dialog fade in after being rendered
    FadesOut                        = 0x080, ///< this will make the dialog fade out after it's closed
    FadesBackground                 = 0x100, ///< if it's fading in or out, the background will be fading too
    HasCloseLabel                   = 0x200,  ///< will show a close label in the bottom left corner of the dialog which when clicked will close the dialog
	checkCursorIfExists				= 0x800, ///< the normal cursor is shown while the mouse is over the dialog
	DisableEnsureOnScreen			= 0x400 ///< disable the ensure on screen which moves the dialog back into screens space if its not currently in view
};

public enum DialogState
{
    FadingIn,   ///< fading is on and dialogs is fading in 
    Showing,    ///< the dialog has being displayed
    Hiding,     ///< the dialog has been commanded to be hided
    FadingOut,  ///< fading is on and the dialog is fading out
};

/// <summary>
/// Order matters. Response.GetBody decrypts when the value is ServerOnly or higher, AddBody
/// encrypts for ClientOnly or FullEncryption, and the integer value is sent as "enc".
/// </summary>
public enum EncryptionType
{
	NoEncryption = 0,
	ClientOnly,
	ServerOnly,
	FullEncryption
};

/// <summary>
/// Codes are grouped by hundreds. Response.GetErrorText casts a server errcode to this enum, so
/// renumbering changes the logged text. A code with no member prints as its bare number.
/// </summary>
public enum MFPErrorCode
{
	NONE = 0,
	INTERNAL,
	NULL,
	NO_HANDLER,
	MALFORMED,
	NOCODEC,
	ALREADY,
	NOT_FOUND,
	INVALID,
	TOO_MANY,
	
	AUTH_REQUIRED = 100,
	AUTH_FAILED,
	AUTH_NOT_PERMITTED,
	AUTH_UNVERIFIED,
	AUTH_BANNED,
	APP_NOT_FOUND = 200,
	USER_NOT_FOUND,
	LEVEL_NOT_FOUND,
	FOLDER_NOT_FOUND,
	ACCOUNT_NOT_FOUND,
	ITEM_NOT_FOUND,
	LEVEL_SESSION_NOT_FOUND,
	MP_SESSION_NOT_FOUND,
	MESSAGE_NOT_FOUND,
	ITEM_SET_NOT_FOUND,
	/// <summary>
	/// The explicit 210 keeps this value fixed even if a member is inserted above it.
	/// </summary>
	LEVEL_CONFIG_NOT_FOUND = 210,
	
	INVALID_OPERATION_USER = 300,
	INVALID_OPERATION_STRATOS,
	INVALID_OPERATION_SESSION,
	INVALID_OPERATION_MESSAGE,
	INVALID_OPERATION_LEVEL,
	INVALID_OPERATION_PURCHASE,
	
	THING_NOT_FOUND = 400,
	
	DUPLICATE_OBJECT = 500,
	DUPLICATE_LEVEL,
	DUPLICATE_MESSAGE,
	DUPLICATE_TAG_ENTRY,
	DUPLICATE_MP_SESSION,
	
	EMAIL_INVALID = 600,
	EMAIL_ALREADY_USED,
	USER_INVALID,
	USER_PROFANITY,
	USER_ALREADY_USED,
	PASSWORD_INVALID,
	USER_INVALID_CHARS,
	USER_NOT_EXTERNAL,
	USER_EXTERNAL_FALSE,
	USER_HAS_REDCARPET
};
