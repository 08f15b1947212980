namespace ObbeLio
{
    public class AppConst
    {
        /// <summary>
        /// Name of the bundle that holds the base models ("female_Head", "male_Head" ...).
        /// </summary>
        public const string CharacterName = "character";
    }
}
