/*
 * Answers web-service calls for program data, settings and workstation numbers, and every public
 * method goes through Obsluz. Obsluz looks up the caller's lid from user and g, checks that
 * idurzadzenia is a registered device, then runs the method's lambda with that lid and turns a
 * DbException into an error text. Reads go through Odczyt, which can fall back from the user or
 * workstation level to the program level. Writes go through Zapis, which updates first and inserts
 * when no row changed. All database work shares the pb1 settings, and each query opens its own
 * connection.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace quasarel
{
    /// <summary>
    /// Metody WS systemu. Każda najpierw sprawdza wołającego (użytkownik z kluczem g i zarejestrowane
    /// urządzenie), inaczej odpowiada Brak_Dostepu. Zmienne leżą w tabeli ustawienia według poziomu
    /// (program, użytkownik, stanowisko), numeru (0, lid użytkownika, numer stanowiska) i nazwy.
    /// </summary>
    public class ws_sys_procs
    {
        /// <summary>
        /// Returned in place of any answer when the caller check fails, so the method's own lambda
        /// never runs.
        /// </summary>
        private const string BRAK_DOSTEPU = "Brak_Dostepu";
        /// <summary>
        /// Codes stored in the poziom column; program rows always use numer 0, and Odczyt's
        /// fallback looks up exactly that pair.
        /// </summary>
        private const string PROGRAM = "P";
        private const string UZYTKOWNIK = "U";
        private const string STANOWISKO = "S";

        /// <summary>
        /// Created with every instance, so the mainsub connection entry must be in the
        /// configuration before one is constructed; the login is sys, with the password taken from
        /// that entry.
        /// </summary>
        Polaczenie_Baza pb1 = new Polaczenie_Baza("mainsub", "SQL_Authentication", "sys");
        getID zmr = new getID();

        public string SYS_Wersja(string user, string g, string idurzadzenia)
        {
            // The lid is ignored and zProgramu is false because the level already is the program
            // level; a missing name gives "".
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(PROGRAM, 0, "Wersja", false));
        }

        public string SYS_WersjaDta(string user, string g, string idurzadzenia)
        {
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(PROGRAM, 0, "WersjaDta", false));
        }

        public string SYS_NumerWersji(string user, string g, string idurzadzenia)
        {
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(PROGRAM, 0, "NumerWersji", false));
        }

        public string SYS_MiesiacProgramu(string user, string g, string idurzadzenia)
        {
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(PROGRAM, 0, "MiesiacProgramu", false));
        }

        public string SYS_Uprawnien(string user, string g, string idurzadzenia)
        {
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(PROGRAM, 0, "Uprawnienia", false));
        }

        public string SYS_NIP(string user, string g, string idurzadzenia)
        {
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(PROGRAM, 0, "NIP", false));
        }

        public string SYS_BAZA(string user, string g, string idurzadzenia)
        {
            // Opens a connection only to report the name of the database it lands in.
            return Obsluz(user, g, idurzadzenia, lid => pb1.Baza());
        }

        public string SYS_rodzaj_z_ID_urzadzenia(string user, string g, string idurzadzenia)
        {
            // Obsluz has already refused unknown devices, so this reads the same row a second time
            // and returns its kind as text.
            return Obsluz(user, g, idurzadzenia, lid => zmr.Rodzaj(pb1, idurzadzenia));
        }

        public string SYS_Setup_zm_Progr_READ(string user, string g, string idurzadzenia, string NazwaZmiennej)
        {
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(PROGRAM, 0, NazwaZmiennej, false));
        }

        public string SYS_Setup_zm_Progr_SAVE(string user, string g, string idurzadzenia, string NazwaZmiennej, string Wartosc)
        {
            return Obsluz(user, g, idurzadzenia, lid => Zapis(PROGRAM, 0, NazwaZmiennej, Wartosc));
        }

        /// <summary>
        /// With the program level asked for, the fallback repeats the same query, so this answers
        /// like SYS_Setup_zm_Progr_READ.
        /// </summary>
        public string SYS_Setup_Progr_READ(string user, string g, string idurzadzenia, string NazwaZmiennej)
        {
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(PROGRAM, 0, NazwaZmiennej, true));
        }

        public string SYS_Setup_uzytkownia_READ_ID(string user, string g, string idurzadzenia, Int32 lid, string NazwaZmiennej)
        {
            // The lambda's argument is named wolajacy because lid is the method's parameter; the
            // row read is for the lid passed in, not the caller's own.
            return Obsluz(user, g, idurzadzenia, wolajacy => Odczyt(UZYTKOWNIK, lid, NazwaZmiennej, true));
        }

        public string SYS_Setup_uzytkownia_READ(string user, string g, string idurzadzenia, string NazwaZmiennej)
        {
            // Uses the caller's own lid from Obsluz and falls back to the program value when the
            // user has no row of that name.
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(UZYTKOWNIK, lid, NazwaZmiennej, true));
        }

        public string SYS_Setup_uzytkownia_READ_BN(string user, string g, string idurzadzenia, string NazwaZmiennej)
        {
            // Same lookup as SYS_Setup_uzytkownia_READ but without the fallback, so a name set
            // only for the program gives "".
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(UZYTKOWNIK, lid, NazwaZmiennej, false));
        }

        public string SYS_Setup_zm_uzytkownia_READ(string user, string g, string idurzadzenia, Int32 lid, string NazwaZmiennej)
        {
            return Obsluz(user, g, idurzadzenia, wolajacy => Odczyt(UZYTKOWNIK, lid, NazwaZmiennej, false));
        }

        public string SYS_Setup_zm_uzytownika_SAVE(string user, string g, string idurzadzenia, Int32 lid, string NazwaZmiennej, string Wartosc)
        {
            return Obsluz(user, g, idurzadzenia, wolajacy => Zapis(UZYTKOWNIK, lid, NazwaZmiennej, Wartosc));
        }

        /// <summary>
        /// The numer is the workstation number; for example, stanowisko 0 with no row of the name
        /// gives the program value.
        /// </summary>
        public string SYS_Setup_stanowisko_READ(string user, string g, string idurzadzenia, Int32 stanowisko, string NazwaZmiennej)
        {
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(STANOWISKO, stanowisko, NazwaZmiennej, true));
        }

        public string SYS_Setup_zm_stanowisko_READ(string user, string g, string idurzadzenia, Int32 stanowisko, string NazwaZmiennej)
        {
            return Obsluz(user, g, idurzadzenia, lid => Odczyt(STANOWISKO, stanowisko, NazwaZmiennej, false));
        }

        public string SYS_Setup_zm_stanowisko_SAVE(string user, string g, string idurzadzenia, Int32 stanowisko, string NazwaZmiennej, string Wartosc)
        {
            return Obsluz(user, g, idurzadzenia, lid => Zapis(STANOWISKO, stanowisko, NazwaZmiennej, Wartosc));
        }

        /// <summary>
        /// Numer stanowiska zarejestrowanego dla komputera i loginu; bez niego rejestruje parę pod
        /// kolejnym wolnym numerem.
        /// </summary>
        public string SYS_Stanowisko(string user, string g, string idurzadzenia, string KomputerName, string systemlogin)
        {
            return Obsluz(user, g, idurzadzenia, lid =>
            {
                // One query serves both the lookup and the re-read after registering.
                const string sql = "SELECT stanowisko FROM stanowiska WHERE komputer = @p0 AND systemlogin = @p1";
                object numer = pb1.Odczytaj(sql, KomputerName, systemlogin);
                // Null means this computer and login pair has no number yet.
                if (numer == null)
                {
                    // The new number is one above the highest in the table, or 1 when the table is
                    // empty; with numbers 1, 2 and 5 the pair gets 6.
                    pb1.Zapisz("INSERT INTO stanowiska (stanowisko, komputer, systemlogin) " +
                        "SELECT COALESCE(MAX(stanowisko), 0) + 1, @p0, @p1 FROM stanowiska", KomputerName, systemlogin);
                    // Reads the number back, since Zapisz returns only the count of rows inserted.
                    numer = pb1.Odczytaj(sql, KomputerName, systemlogin);
                }
                return numer.ToString();
            });
        }

        /// <summary>
        /// Sprawdza wołającego i daje odpowiedzi jego lid; błąd bazy daje tekst "Błąd" z nazwą metody.
        /// </summary>
        private string Obsluz(string user, string g, string idurzadzenia, Func<int, string> odpowiedz, [CallerMemberName] string metoda = null)
        {
            // The try covers both the caller check and the answer, so a DbException from either
            // becomes text; other exceptions pass through.
            try
            {
                // Matches the user name and the key g together; either one wrong gives null.
                object lid = pb1.Odczytaj("SELECT lid FROM uzytkownicy WHERE uzytkownik = @p0 AND klucz = @p1", user, g);
                // The device query runs only after the user is found, because || stops at the
                // first true test.
                if (lid == null || zmr.Rodzaj(pb1, idurzadzenia) == null) return BRAK_DOSTEPU;
                return odpowiedz(Convert.ToInt32(lid));
            }
            catch (DbException ex)
            {
                // metoda is filled in by the compiler with the name of the public method that
                // called Obsluz, for example SYS_Setup_zm_Progr_SAVE.
                return string.Format("Błąd bazy danych w {0}: {1}", metoda, ex.Message);
            }
        }

        /// <summary>
        /// Wartość zmiennej z poziomu; gdy jej tam nie ma, a zProgramu, z poziomu programu. Brak to "".
        /// </summary>
        private string Odczyt(string poziom, int numer, string nazwa, bool zProgramu)
        {
            const string sql = "SELECT wartosc FROM ustawienia WHERE poziom = @p0 AND numer = @p1 AND nazwa = @p2";
            object wartosc = pb1.Odczytaj(sql, poziom, numer, nazwa);
            // For example, user lid 7 with no row named X and zProgramu true: the second query
            // reads poziom P, numer 0, nazwa X.
            if (wartosc == null && zProgramu) wartosc = pb1.Odczytaj(sql, PROGRAM, 0, nazwa);
            // A stored NULL arrives as DBNull, whose ToString gives "", so it reads the same as a
            // missing row.
            return wartosc == null ? "" : wartosc.ToString();
        }

        private string Zapis(string poziom, int numer, string nazwa, string wartosc)
        {
            // Values bind by position, so @p3 is wartosc even though it appears first in the text;
            // zero changed rows means the variable is new.
            if (pb1.Zapisz("UPDATE ustawienia SET wartosc = @p3 WHERE poziom = @p0 AND numer = @p1 AND nazwa = @p2",
                    poziom, numer, nazwa, wartosc) == 0)
            {
                pb1.Zapisz("INSERT INTO ustawienia (poziom, numer, nazwa, wartosc) VALUES (@p0, @p1, @p2, @p3)",
                    poziom, numer, nazwa, wartosc);
            }
            // Reached only when both writes succeed; a DbException goes back through Obsluz
            // instead.
            return "OK";
        }
    }
}
