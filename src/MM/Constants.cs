namespace MM.Constants
{
    /// <summary>
    /// The framework's constants under the names older scripts import; each class reaches the
    /// members of the ELLEDEX.Constants class it derives from.
    /// </summary>
    public class Vectors : ELLEDEX.Constants.Vectors { }

    public class Colors : ELLEDEX.Constants.Colors { }

    public class Quaternions : ELLEDEX.Constants.Quaternions { }

    public class Apps : ELLEDEX.Constants.Apps { }
}
