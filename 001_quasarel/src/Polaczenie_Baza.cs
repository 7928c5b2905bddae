using System;
using System.Configuration;
using System.Data.Common;

namespace quasarel
{
    /// <summary>
    /// Połączenie z bazą: dostawcę i parametry bierze z wpisu connectionStrings o podanej nazwie.
    /// Każde zapytanie otwiera i zamyka własne połączenie; wartości idą jako parametry @p0, @p1...
    /// </summary>
    public class Polaczenie_Baza
    {
        private DbProviderFactory dostawca;
        private string parametry;

        /// <summary>
        /// autoryzacja "SQL_Authentication": logowanie jako login z hasłem z wpisu; inna: zintegrowane.
        /// </summary>
        public Polaczenie_Baza(string nazwa, string autoryzacja, string login)
        {
            ConnectionStringSettings wpis = ConfigurationManager.ConnectionStrings[nazwa];
            dostawca = DbProviderFactories.GetFactory(wpis.ProviderName);
            DbConnectionStringBuilder budowa = dostawca.CreateConnectionStringBuilder();
            budowa.ConnectionString = wpis.ConnectionString;
            if (autoryzacja == "SQL_Authentication")
            {
                budowa["User ID"] = login;
            }
            else
            {
                budowa.Remove("Password");
                budowa["Integrated Security"] = true;
            }
            parametry = budowa.ConnectionString;
        }

        /// <summary>
        /// Pierwsza kolumna pierwszego wiersza; null, gdy zapytanie nie zwróciło wiersza.
        /// </summary>
        public object Odczytaj(string sql, params object[] wartosci)
        {
            return Wykonaj(sql, wartosci, polecenie => polecenie.ExecuteScalar());
        }

        /// <summary>
        /// Liczba zmienionych wierszy.
        /// </summary>
        public int Zapisz(string sql, params object[] wartosci)
        {
            return Wykonaj(sql, wartosci, polecenie => polecenie.ExecuteNonQuery());
        }

        /// <summary>
        /// Nazwa bazy, w której pracuje połączenie.
        /// </summary>
        public string Baza()
        {
            using (DbConnection polaczenie = Otworz())
            {
                return polaczenie.Database;
            }
        }

        private DbConnection Otworz()
        {
            DbConnection polaczenie = dostawca.CreateConnection();
            polaczenie.ConnectionString = parametry;
            polaczenie.Open();
            return polaczenie;
        }

        private T Wykonaj<T>(string sql, object[] wartosci, Func<DbCommand, T> akcja)
        {
            using (DbConnection polaczenie = Otworz())
            {
                using (DbCommand polecenie = polaczenie.CreateCommand())
                {
                    polecenie.CommandText = sql;
                    for (int i = 0; i < wartosci.Length; i++)
                    {
                        DbParameter parametr = polecenie.CreateParameter();
                        parametr.ParameterName = "@p" + i;
                        parametr.Value = wartosci[i] ?? DBNull.Value;
                        polecenie.Parameters.Add(parametr);
                    }
                    return akcja(polecenie);
                }
            }
        }
    }
}
