/*
 * Exposes a set of SOAP operations through ASP.NET's ASMX web service stack, each of which hands
 * its arguments unchanged to one ws_sys_procs instance and returns that object's string result as
 * the response. Every operation takes the same three leading arguments, user, g and idurzadzenia.
 * Some also take a variable name, a value, or an Int32 lid or stanowisko. The class does no
 * checking or conversion of its own, so any rule about arguments or results lives in ws_sys_procs.
 * The three fields are built with the service object, before any operation body runs.
 */
using System;
using System.Web;
using System.Web.Services;
using System.ServiceModel;
using System.Data.SqlClient;

namespace quasarel
{
    /// <summary>
    /// Summary description for ws_sys
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]

    public class ws_sys : System.Web.Services.WebService
    {
        //////////////////////////////////////////////////////////////////////////////////////
        //opówiednio do bazy musi się połączyć
        //////////////////////////////////////////////////////////////////////////////////////
        Polaczenie_Baza pb1 = new Polaczenie_Baza("mainsub",
            "SQL_Authentication", "sys");        

        //////////////////////////////////////////////testowanie z ID urządzenia
        getID zmr = new getID();

        //////////////////////////////////////////////////Metoda obsługująca WS systemu
        ws_sys_procs zms = new ws_sys_procs();

        // wersja
        [WebMethod]
        public string SYS_Wersja(string user, string g, string idurzadzenia)
        {
            // Null or empty arguments reach ws_sys_procs as they are, because nothing in this
            // class checks them.
            return zms.SYS_Wersja(user, g, idurzadzenia);
        }

        [WebMethod]
        public string SYS_WersjaDta(string user, string g, string idurzadzenia)
        {
            return zms.SYS_WersjaDta(user, g, idurzadzenia);
        }

        [WebMethod]
        public string SYS_NumerWersji(string user, string g, string idurzadzenia)
        {
            return zms.SYS_NumerWersji(user, g, idurzadzenia);
        }

        [WebMethod]
        public string SYS_MiesiacProgramu(string user, string g, string idurzadzenia)
        {
            // Uses the same three-argument forwarding as the other parameterless-looking
            // operations above, and returns the result string unchanged.
            return zms.SYS_MiesiacProgramu(user, g, idurzadzenia);
        }

        // możliwości programu
        [WebMethod]
        public string SYS_Uprawnien(string user, string g, string idurzadzenia)
        {
            return zms.SYS_Uprawnien(user, g, idurzadzenia);
        }

        [WebMethod]
        public string SYS_NIP(string user, string g, string idurzadzenia)
        {
            return zms.SYS_NIP(user, g, idurzadzenia);
        }

        [WebMethod]
        public string SYS_BAZA(string user, string g, string idurzadzenia)
        {
            return zms.SYS_BAZA(user, g, idurzadzenia);
        }

        //////////////////////////////////////////////////////////////////////////////////////
        //sprawdzamy konfigurację po id urządzenia
        //////////////////////////////////////////////////////////////////////////////////////
        [WebMethod]
        public string SYS_rodzaj_z_ID_urzadzenia(string user, string g, string idurzadzenia)
        {
            // Only the three common arguments are sent, so whatever is chosen for the caller must
            // come from them inside ws_sys_procs.
            return zms.SYS_rodzaj_z_ID_urzadzenia(user, g, idurzadzenia);
        }

        //////////////////////////////////////////////////////////////////////////////////////
        //odczytanie zapisanej zmiennej programu
        //////////////////////////////////////////////////////////////////////////////////////
        [WebMethod]
        public string SYS_Setup_zm_Progr_READ(string user, string g, string idurzadzenia, string NazwaZmiennej)
        {
            // NazwaZmiennej is forwarded as the fourth argument, and the matching save operation
            // below adds only Wartosc.
            return zms.SYS_Setup_zm_Progr_READ(user, g, idurzadzenia, NazwaZmiennej);        
        }

        [WebMethod]
        public string SYS_Setup_zm_Progr_SAVE(string user, string g, string idurzadzenia, string NazwaZmiennej, string Wartosc)
        {
            // Wartosc travels as a string whatever it holds, so any conversion or storage rule
            // belongs to the called method.
            return zms.SYS_Setup_zm_Progr_SAVE(user, g, idurzadzenia, NazwaZmiennej, Wartosc);
        }

        //zm dla konkretnego uytkownika        
        [WebMethod]
        public string SYS_Setup_uzytkownia_READ_ID(string user, string g, string idurzadzenia, Int32 lid, string NazwaZmiennej)
        {
            // lid is an Int32, so a SOAP request whose lid cannot be read as a 32-bit integer is
            // rejected by the serializer before this line runs.
            return zms.SYS_Setup_uzytkownia_READ_ID(user, g, idurzadzenia, lid, NazwaZmiennej);
        }

        [WebMethod]
        public string SYS_Setup_uzytkownia_READ(string user, string g, string idurzadzenia, string NazwaZmiennej)
        {
            // Unlike SYS_Setup_uzytkownia_READ_ID, this takes no lid, and only the three common
            // arguments come with the variable name.
            return zms.SYS_Setup_uzytkownia_READ(user, g, idurzadzenia, NazwaZmiennej);
        }

        [WebMethod]
        public string SYS_Setup_uzytkownia_READ_BN(string user, string g, string idurzadzenia, string NazwaZmiennej)
        {
            return zms.SYS_Setup_uzytkownia_READ_BN(user, g, idurzadzenia, NazwaZmiennej);
        }

        [WebMethod]
        public string SYS_Setup_zm_uzytkownia_READ(string user, string g, string idurzadzenia, Int32 lid, string NazwaZmiennej)
        {
            // Takes the same arguments as SYS_Setup_uzytkownia_READ_ID but calls a different
            // ws_sys_procs method, so the two targets must not be swapped when editing.
            return zms.SYS_Setup_zm_uzytkownia_READ(user, g, idurzadzenia, lid, NazwaZmiennej);
        }        

        [WebMethod]
        public string SYS_Setup_zm_uzytownika_SAVE(string user, string g, string idurzadzenia, Int32 lid, string NazwaZmiennej, string Wartosc)
        {
            // NazwaZmiennej and Wartosc are both strings, so the compiler would not catch them
            // being passed in the wrong order here.
            return zms.SYS_Setup_zm_uzytownika_SAVE(user, g, idurzadzenia, lid, NazwaZmiennej, Wartosc);
        }

        //zm dla konkretnego stanowiska        
        [WebMethod]
        public string SYS_Setup_stanowisko_READ(string user, string g, string idurzadzenia, Int32 stanowisko, string NazwaZmiennej)
        {
            // stanowisko sits in the same position that lid takes in the per-user operations.
            return zms.SYS_Setup_stanowisko_READ(user, g, idurzadzenia, stanowisko, NazwaZmiennej);
        }

        [WebMethod]
        public string SYS_Setup_zm_stanowisko_READ(string user, string g, string idurzadzenia, Int32 stanowisko, string NazwaZmiennej)
        {
            return zms.SYS_Setup_zm_stanowisko_READ(user, g, idurzadzenia, stanowisko, NazwaZmiennej);
        }

        [WebMethod]
        public string SYS_Setup_zm_stanowisko_SAVE(string user, string g, string idurzadzenia, Int32 stanowisko, string NazwaZmiennej, string Wartosc)
        {
            // As in the other saves, the order of the two string arguments must match the callee
            // by hand.
            return zms.SYS_Setup_zm_stanowisko_SAVE(user, g, idurzadzenia, stanowisko, NazwaZmiennej, Wartosc);
        }

        //ciało stanowiska
        [WebMethod]
        public string SYS_Stanowisko(string user, string g, string idurzadzenia, string KomputerName, string systemlogin)
        {
            // KomputerName and systemlogin are plain caller-supplied strings, passed after the
            // three common arguments.
            return zms.SYS_Stanowisko(user, g, idurzadzenia, KomputerName, systemlogin);
        }

        [WebMethod]
        public string SYS_Setup_Progr_READ(string user, string g, string idurzadzenia, string NazwaZmiennej)
        {
            // Differs from SYS_Setup_zm_Progr_READ only in which ws_sys_procs method it calls, and
            // its arguments are identical.
            return zms.SYS_Setup_Progr_READ(user, g, idurzadzenia, NazwaZmiennej);
        }
    }
}
