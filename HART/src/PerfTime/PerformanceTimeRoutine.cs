using System;

namespace PerfTime
{
    public class PerformanceTimeRoutine
    {
        private long lpFreq; //частота счетчика производительности (отсчетов в секунду)
        private static DateTime currDateTime; // текущая дата отсчета
        private static long initQueryTime; // начальное время отсчета
        private static bool init= true; //Флаг для присваивания начального времени 
        
        #region API
        //Описание функций для доступа к счетчику производительности процессора. 
        //Функция присваивает текущее значение счетчика переменной lpPerformanceCount.
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        //Функция доступа к таймеру процессора. Заполняет переменнную lpFrequency количеством 
        //отсчетов таймера за единицу времени
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);
        #endregion 

        //Конструктор класса
        public PerformanceTimeRoutine() 
        {
            lock (synchronizeVariable)
            {
                //если прибор невозможно создать - генерация ошибки
                if(QueryPerformanceFrequency(out lpFreq) == false) 
                {
                    // The exception takes the last Win32 error code when the frequency query
                    // fails.
                    throw(new System.ComponentModel.Win32Exception());
                }
                //указывается начальное время отсчета DateTime и начальный отсчет initQueryTime
                if (init)
                {
                    // The wall clock and the counter are read back to back. Every later conversion
                    // measures from this pair, so the pair should be captured as close together as
                    // possible.
                    currDateTime = DateTime.Now;
                    QueryPerformanceCounter(out initQueryTime);
                    init = false;
                }
            }
        }//конструктор

        // Функция конвертации отсчетов счетчика в вид 00:00:00.000
        public string StrTime(long stopTime) 
        {
            // Блокировка общих переменных
            lock(synchronizeVariable) 
            {
                return convertTime(stopTime);
            }
        }

        //Функция конвертации отсчетов счетчика в вид 00:00:00.000
        private string convertTime(long stopTime)
        {
            DateTime nowTime;
            nowTime = DateTime.Now;
            // The counter is re-anchored when the calendar day differs from the anchor's day. This
            // check runs before the lock below is taken, though the public callers already hold
            // the same lock.
            if(nowTime.Day != currDateTime.Day)
            {
                currDateTime = DateTime.Now;
                QueryPerformanceCounter(out initQueryTime);
            }
            //Блокировка общих переменных
            lock(synchronizeVariable)
            {
                string t;
                long tm;
                long mls, scs, mns, hrs;
                // Ticks elapsed since the anchor, converted to milliseconds. Example: 3,500,000
                // ticks at 10,000,000 per second give 350 ms. The multiply by 1000 comes before
                // the divide, so sub-millisecond ticks are kept until the final division.
                tm = (stopTime - initQueryTime)*1000 / lpFreq;
                // A count taken before a re-anchor at the day change lies before the anchor; it
                // is read as the same time of day on the day before.
                if (tm < 0)
                {
                    tm += 24 * 3600000;
                }
            
                // Offsets are added field by field to the anchor's time of day. Each carry (ms to
                // seconds, seconds to minutes, minutes to hours) is taken from the unwrapped sum
                // before that field is reduced, so these steps must stay in this order.
                mls = currDateTime.Millisecond + tm % 1000;
                scs = currDateTime.Second + (tm / 1000) % 60 + mls / 1000;
                if (mls > 999) 
                {
                    mls = mls % 1000;
                }

                mns = currDateTime.Minute + (tm / 60000) % 60 + scs / 60;
                if (scs > 59)
                {
                    scs = scs % 60;
                }

                // Hours receive the carry from minutes and are wrapped at 24.
                hrs = (currDateTime.Hour + (tm / 3600000) % 24 + mns / 60) % 24; 
                if (mns > 59)
                {
                    mns = mns % 60;
                }    

                if(hrs < 10) 
                {
                    t = "0" + hrs.ToString();
                }
                else
                {
                    t = hrs.ToString();
                }
                t = t + ":";

                if(mns < 10)
                {
                    t = t + "0" + mns.ToString();
                }
                else
                {
                    t = t + mns.ToString();
                }
                t = t + ":";

                if(scs < 10)
                {
                    t = t + "0" + scs.ToString();
                }
                else
                {
                    t = t + scs.ToString();
                }
                t = t + ".";

                if(mls < 10)
                {
                    t = t + "00" + mls.ToString();
                }
                else if(mls < 100)
                {
                    t = t + "0" + mls.ToString();
                }
                else
                {
                    t= t + mls.ToString();
                }
                return t;
            }    
        }

        // Функция, возвращающая текущее значение таймера в виде 00:00:00.000
        public string StrTime()
        {
            // Блокировка общих переменных
            lock(synchronizeVariable)
            {
                long stopTime;
                // Загрузка текущего времени таймера
                QueryPerformanceCounter(out stopTime);
                return convertTime(stopTime);
            }
        }

        //функция, преобразующая строку типа 00:00:00.000 в переменную типа DateTime
        public DateTime DTTime(string Time)
        {
            lock(synchronizeVariable)
            {
                return Convert.ToDateTime(Time);
            }
        }

        // Свойство, возвращающее текущее значение таймера, преобразованное из вида
        // 00:00:00.000 в DateTime
        public DateTime Now               
        {
            get
            {
                lock(synchronizeVariable)
                {
                    // The time-of-day text is parsed into a DateTime for the current date.
                    return Convert.ToDateTime(this.StrTime());
                }
            }
        }

        //функция чтения миллисекундной составляющей текущего таймера
        public long Time()
        {
            lock(synchronizeVariable)
            {
                long Valstop;
                QueryPerformanceCounter(out Valstop);
                long tm;
                tm = (Valstop - initQueryTime)*1000 / lpFreq;
                // The anchor's millisecond is added to the elapsed milliseconds modulo 1000 and
                // wrapped again, so the result ranges from 0 to 999.
                return (currDateTime.Millisecond + tm % 1000) % 1000;
            }
        }
        //Переменная для блокировки данных
        private static object synchronizeVariable = "locking variable";
    }
}
