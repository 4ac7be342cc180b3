/*
 * Integer codes for two separate progress sequences: the STEP_ values run 0 through 14 in the
 * order they are declared, and the UL_ values form a second set. Both sets are plain int
 * constants, so their values overlap, and a code only means something once you know which set it
 * belongs to.
 */
namespace IMShared;

public static class DalConstants
{
    public const int STEP_ADD_FILES = 0;
    public const int STEP_PREPARE_ALBUM_HANDLING = 1;
    public const int STEP_ALBUM_HANDLING = 2;
    public const int STEP_INACTIVATE_CANCEL = 3;
    public const int STEP_ALBUM_SUMMARY = 4;
    public const int STEP_CREATE_GENRES = 5;
    public const int STEP_CREATE_LABELS = 6;
    public const int STEP_CREATE_PRECALC_ARTISTS = 7;
    public const int STEP_CREATE_ARTISTS = 8;
    public const int STEP_CREATE_ACOUST_IDS = 9;
    public const int STEP_CREATE_PUIDS = 10;
    public const int STEP_CREATE_MBARTIST_IDS = 11;
    public const int STEP_CREATE_ACCURATERIP_IDS = 12;
    public const int STEP_REBUILDING_CACHE = 13;
    public const int STEP_ADDING_COMPLETED = 14;
    /// <summary>
    /// Alias for the highest add step, 14, so range checks can use it instead of the literal.
    /// </summary>
    public const int LAST_ADD_STEP = STEP_ADDING_COMPLETED;

    public const int UL_SCANNING_EXISTING_FILES = 0;
    public const int UL_UPDATING_FILES = 1;
    public const int UL_UPDATING_METADATA = 2;
    public const int UL_SEARCHING_FOR_NEW_FILES = 3;
    public const int UL_REMOVING_FILES = 4;
    /// <summary>
    /// Jumps to 8 instead of following 4; no constant here takes 5, 6 or 7.
    /// </summary>
    public const int UL_LAST_STEP = 8;
    public const int UL_SET_INDETERMINATE = 9;
}
