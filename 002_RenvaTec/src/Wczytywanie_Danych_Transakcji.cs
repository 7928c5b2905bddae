/*
 * Handles file exchange in the C:\TaltavioPinPad folder. Creating an instance deletes any old
 * aut.ini and blad.ini result files. Create_File later writes a fresh result file named by its
 * argument. Wydaj_Dane_z_pliku reads the amount and terminal id from ECRConf.ini. Every method
 * swallows exceptions, so failures give callers no signal.
 */
using System;
using System.IO;

namespace RenvaTec
{
    class Wczytywanie_Danych_Transakcji
    {
        private string sciezka_aut = string.Format("C:\\TaltavioPinPad\\aut.ini");
        private string sciezka_blad = string.Format("C:\\TaltavioPinPad\\blad.ini");

        /// <summary>
        /// Usuwanie autoryzacji z folderu
        /// </summary>
        public Wczytywanie_Danych_Transakcji()
        {
            try
            {
                // Removing both files first means a result file found later was written during
                // this run.
                if (File.Exists(sciezka_aut))
                {
                    File.Delete(sciezka_aut);

                }
                if (File.Exists(sciezka_blad))
                {
                    File.Delete(sciezka_blad);
                }
            }
            catch { }
        }

        public void Blad()
        {

        }

        /// <summary>
        /// "Name_File" - autoryzacja lub błąd
        /// aut.ini lub blad.ini
        /// Zapis w pliku treści
        /// </summary>
        /// <param name="operacja"></param>
        /// <param name="opis"></param>
        public void Create_File(string operacja, string opis)
        {
            try
            {
                // StreamWriter creates the file or overwrites an existing one. The operacja value
                // becomes the file name, so "aut" gives aut.ini.
                StreamWriter sw1 = new StreamWriter(string.Format("C:\\TaltavioPinPad\\{0}.ini", operacja));
                // DateTime.Today carries a midnight time part, so the line shows today's date at
                // 00:00:00 followed by the full current timestamp.
                sw1.WriteLine("Data:{0} {1}", System.DateTime.Today, System.DateTime.Now);
                sw1.WriteLine(opis);
                sw1.Flush();
                sw1.Close();
            }
            catch { }
        }

        /// <summary>
        /// Log plik, czy zostało wczytane itp
        /// </summary>
        /// <param name="opis"></param>
        public void Log_File(string opis)
        {
            try
            {
                // Nothing is written unless the log file already exists. Creating the file by hand
                // is what turns logging on.
                if (File.Exists("C:\\TALTAVIOPinPad\\logiPeP.txt"))
                {
                    File.AppendAllText("C:\\TALTAVIOPinPad\\logiPeP.txt",
                    DateTime.Now + " " + opis + Environment.NewLine);
                }
            }
            catch { }
        }

        /// <summary>
        /// Wczytanie danych z pliku ECRConf.ini
        /// </summary>
        /// <returns></returns>
        public string[] Wydaj_Dane_z_pliku()
        {
            // Holds [0] = Amount1 from the Transaction section and [1] = Tid from the
            // Configuration section. When the file is missing, [0] is "Brak_Pliku" and [1] stays
            // null.
            string[] dane = new string[2];
            try
            {
                string sciezka_ecr_conf = string.Format("C:\\TaltavioPinPad\\ECRConf.ini");

                if (!File.Exists(sciezka_ecr_conf))
                {
                    dane[0] = "Brak_Pliku";
                    Log_File("Brak_Pliku: " + dane[0]);
                }
                else
                {
                    // The using block disposes the reader even when a read throws. The catch below
                    // then returns whatever was filled so far.
                    using (IniFile ini = new IniFile(sciezka_ecr_conf))
                    {
                        dane[0] = ini.IniReadValue(IniSection.TRANSACTION, IniTransactionKey.AMOUNT_1);
                        dane[1] = ini.IniReadValue(IniSection.CONFIGURATION, IniConfigurationKey.TID);
                        Log_File("Wczytano: " + dane[0]);
                        Log_File("Wczytano: " + dane[1]);
                    }
                }
            }
            catch { }
            return dane;
        }

    }
}
