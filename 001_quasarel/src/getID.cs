namespace quasarel
{
    /// <summary>
    /// Testowanie z ID urządzenia: szuka go wśród zarejestrowanych urządzeń.
    /// </summary>
    public class getID
    {
        /// <summary>
        /// Rodzaj zarejestrowanego urządzenia; null, gdy takiego ID nie ma.
        /// </summary>
        public string Rodzaj(Polaczenie_Baza pb, string idurzadzenia)
        {
            object rodzaj = pb.Odczytaj("SELECT rodzaj FROM urzadzenia WHERE idurzadzenia = @p0", idurzadzenia);
            return rodzaj == null ? null : rodzaj.ToString();
        }
    }
}
