/*
 * Exercises the web methods through ws against the database: the constructor adds a user with the
 * next free lid and a key, plus a device of kind kasa, all suffixed with a random id. Tests then
 * save and read variables whose names carry that id, and check the returned texts, including the
 * refusal text, "" for missing values and the program-level fallback.
 */
using System;
using quasarel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Calls the web methods of ws_sys against the mainsub database that 001_quasarel/db.sh makes,
    /// for a user and a device of each test's own.
    /// </summary>
    public class WsSysTests
    {
        readonly ws_sys ws = new ws_sys();
        /// <summary>
        /// The first 12 of the 32 hex digits of a new GUID, so names from different tests and runs
        /// do not collide.
        /// </summary>
        readonly string id = Guid.NewGuid().ToString("N").Substring(0, 12);
        readonly string user, key, device;
        readonly int lid;

        public WsSysTests()
        {
            user = "user-" + id;
            key = "key-" + id;
            device = "device-" + id;
            Polaczenie_Baza db = new Polaczenie_Baza("mainsub", "SQL_Authentication", "sys");
            // The lid is one above the highest existing one, and it is read back next because
            // Zapisz returns only a row count.
            db.Zapisz("INSERT INTO uzytkownicy (lid, uzytkownik, klucz) SELECT COALESCE(MAX(lid), 0) + 1, @p0, @p1 FROM uzytkownicy", user, key);
            lid = Convert.ToInt32(db.Odczytaj("SELECT lid FROM uzytkownicy WHERE uzytkownik = @p0", user));
            db.Zapisz("INSERT INTO urzadzenia (idurzadzenia, rodzaj) VALUES (@p0, @p1)", device, "kasa");
        }

        [Fact]
        public void Program_data_and_database()
        {
            string[] names = { "Wersja", "WersjaDta", "NumerWersji", "MiesiacProgramu", "Uprawnienia", "NIP" };
            // Program-level rows are shared by all runs, so each value carries the id to show that
            // this test's write is the one read back.
            foreach (string name in names) Assert.Equal("OK", ws.SYS_Setup_zm_Progr_SAVE(user, key, device, name, name + id));
            Assert.Equal("Wersja" + id, ws.SYS_Wersja(user, key, device));
            Assert.Equal("WersjaDta" + id, ws.SYS_WersjaDta(user, key, device));
            Assert.Equal("NumerWersji" + id, ws.SYS_NumerWersji(user, key, device));
            Assert.Equal("MiesiacProgramu" + id, ws.SYS_MiesiacProgramu(user, key, device));
            Assert.Equal("Uprawnienia" + id, ws.SYS_Uprawnien(user, key, device));
            Assert.Equal("NIP" + id, ws.SYS_NIP(user, key, device));
            Assert.Equal("mainsub", ws.SYS_BAZA(user, key, device));
        }

        [Fact]
        public void Device_kind()
        {
            Assert.Equal("kasa", ws.SYS_rodzaj_z_ID_urzadzenia(user, key, device));
        }

        [Fact]
        public void Program_variables_are_saved_overwritten_and_read()
        {
            string name = "Progr" + id;
            // A name never saved reads as "".
            Assert.Equal("", ws.SYS_Setup_zm_Progr_READ(user, key, device, name));
            Assert.Equal("OK", ws.SYS_Setup_zm_Progr_SAVE(user, key, device, name, "1"));
            Assert.Equal("OK", ws.SYS_Setup_zm_Progr_SAVE(user, key, device, name, "2"));
            Assert.Equal("2", ws.SYS_Setup_zm_Progr_READ(user, key, device, name));
            Assert.Equal("2", ws.SYS_Setup_Progr_READ(user, key, device, name));
        }

        [Fact]
        public void User_variables_are_the_users_own()
        {
            string name = "Uzyt" + id;
            Assert.Equal("OK", ws.SYS_Setup_zm_uzytownika_SAVE(user, key, device, lid, name, "own"));
            Assert.Equal("own", ws.SYS_Setup_zm_uzytkownia_READ(user, key, device, lid, name));
            Assert.Equal("own", ws.SYS_Setup_uzytkownia_READ_ID(user, key, device, lid, name));
            Assert.Equal("own", ws.SYS_Setup_uzytkownia_READ(user, key, device, name));
            Assert.Equal("own", ws.SYS_Setup_uzytkownia_READ_BN(user, key, device, name));
            // A user-level row is not seen at the program level.
            Assert.Equal("", ws.SYS_Setup_zm_Progr_READ(user, key, device, name));
        }

        [Fact]
        public void Workstation_variables_are_the_workstations_own()
        {
            string name = "Stan" + id;
            // Registers a workstation first, so a real number is used.
            int stanowisko = int.Parse(ws.SYS_Stanowisko(user, key, device, "pc-" + id, "login"));
            Assert.Equal("OK", ws.SYS_Setup_zm_stanowisko_SAVE(user, key, device, stanowisko, name, "own"));
            Assert.Equal("own", ws.SYS_Setup_zm_stanowisko_READ(user, key, device, stanowisko, name));
            Assert.Equal("own", ws.SYS_Setup_stanowisko_READ(user, key, device, stanowisko, name));
            // The next number has no row of this name, so it reads "".
            Assert.Equal("", ws.SYS_Setup_zm_stanowisko_READ(user, key, device, stanowisko + 1, name));
        }

        [Fact]
        public void Workstation_registration_keeps_one_number_per_computer_and_login()
        {
            string first = ws.SYS_Stanowisko(user, key, device, "pc-" + id, "anna");
            string second = ws.SYS_Stanowisko(user, key, device, "pc-" + id, "jan");
            // A second login on the same computer gets a new, higher number.
            Assert.True(int.Parse(second) > int.Parse(first));
            Assert.Equal(first, ws.SYS_Stanowisko(user, key, device, "pc-" + id, "anna"));
        }

        [Fact]
        public void Refused_caller_reads_and_writes_nothing()
        {
            string name = "Odmowa" + id;
            Assert.Equal("Brak_Dostepu", ws.SYS_Setup_zm_Progr_SAVE(user, "wrong", device, name, "x"));
            Assert.Equal("Brak_Dostepu", ws.SYS_Setup_zm_Progr_SAVE(user, key, "unknown-" + id, name, "x"));
            Assert.Equal("Brak_Dostepu", ws.SYS_Wersja(user, "wrong", device));
            // Shows that neither refused save left a row behind.
            Assert.Equal("", ws.SYS_Setup_zm_Progr_READ(user, key, device, name));
        }

        [Fact]
        public void Setup_reads_fall_back_to_the_program_value()
        {
            string name = "Fallback" + id;
            Assert.Equal("OK", ws.SYS_Setup_zm_Progr_SAVE(user, key, device, name, "program"));
            Assert.Equal("program", ws.SYS_Setup_uzytkownia_READ(user, key, device, name));
            Assert.Equal("program", ws.SYS_Setup_uzytkownia_READ_ID(user, key, device, lid, name));
            // Workstation 0 has no row of this name, so the value comes from the program level.
            Assert.Equal("program", ws.SYS_Setup_stanowisko_READ(user, key, device, 0, name));
            // The variants without fallback give "" for a name saved only for the program.
            Assert.Equal("", ws.SYS_Setup_uzytkownia_READ_BN(user, key, device, name));
            Assert.Equal("", ws.SYS_Setup_zm_uzytkownia_READ(user, key, device, lid, name));
            Assert.Equal("", ws.SYS_Setup_zm_stanowisko_READ(user, key, device, 0, name));
        }

        [Fact]
        public void Database_error_answers_Blad()
        {
            // A 101-character name is expected to make the database reject the write, which Obsluz
            // answers with text starting with Błąd.
            Assert.StartsWith("Błąd", ws.SYS_Setup_zm_Progr_SAVE(user, key, device, new string('x', 101), "x"));
        }
    }
}
