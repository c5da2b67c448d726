namespace IXNOREN.SaveLoad
{
    /// <summary>
    /// Marks a plain record of saved fields. Sections are written into the save file's JSON as
    /// they are, and an ISaveable fills and reads one.
    /// </summary>
    public interface ISaveSection
    {
    }
}
