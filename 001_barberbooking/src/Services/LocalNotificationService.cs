/*
 * Schedules and cancels local notifications through Plugin.LocalNotification: booking reminders
 * and a return nudge a month out. Each notification ID is derived from its fire time, so
 * DeleteNotifiche can recompute the IDs from the slot alone without storing them. This only works
 * while AddNotifiche and DeleteNotifiche build the same times, with seconds dropped and the same
 * default of 30 reminder minutes.
 */
using Plugin.LocalNotification;
using System;
using BarberBooking.Domain.Models;

namespace barberbooking.Services
{
    public static class LocalNotificationService
    {
        /// <summary>
        /// Maps a time to 0–9999 via its hash, so the same DateTime always yields the same ID.
        /// </summary>
        private static int GetNotificationID(DateTime orario)
        {
            return Math.Abs(orario.GetHashCode()) % 10000;
        }

        public static void AddNotificaPrenotazione1Mese(string nomeCompletoBottega)
        {
            // Fires 31 days after now, at the current time of day.
            DateTime dataNotifica = DateTime.Now.AddDays(31);

            var notification = new NotificationRequest
            {
                BadgeNumber = 1,
                Description = "Prenota il tuo appuntamento da " + nomeCompletoBottega + ".",
                Title = "Hey, ci manchi...",
                NotificationId = GetNotificationID(dataNotifica),
                Schedule =
                {
                    NotifyTime = dataNotifica
                },
                Silent = false
            };

            NotificationCenter.Current.Show(notification);
        }

        public static void AddNotifiche(SlotPrenotazione _slot, string nomeCompletoBottega)
        {
            NotificationRequest notification;
            DateTime dataPrenotazione = new DateTime(_slot.OraInizio.Year, _slot.OraInizio.Month, _slot.OraInizio.Day, _slot.OraInizio.Hour, _slot.OraInizio.Minute, 0, DateTimeKind.Local);

            // Schedules the day-before reminder only while it is still in the future. For a slot
            // tomorrow at 10:00 booked today at 09:00, it fires today at 10:00.
            if(System.DateTime.Compare(System.DateTime.Now,dataPrenotazione.AddHours(-24)) < 0)
            {
                notification = new NotificationRequest
                {
                    BadgeNumber = 1,
                    Description = "La tua prenotazione effettuata nel salone " + nomeCompletoBottega + " per giorno " + _slot.OraInizio.ToString("g") + " è domani!",
                    Title = "Ricordati la tua prenotazione " + nomeCompletoBottega,
                    NotificationId = GetNotificationID(dataPrenotazione.AddHours(-24)),
                    Schedule = { NotifyTime = dataPrenotazione.AddHours(-24) },
                    Silent = false
                };

                NotificationCenter.Current.Show(notification);
            }

            int minuti = _slot.MinutiPrimaReminder;
            // A reminder setting of zero falls back to 30 minutes.
            if (minuti == 0)
                minuti = 30;

            // Only 60 and 120 get their own label; every other value keeps "30 minuti".
            string stringaMinuti = "30 minuti";
            switch(minuti)
            {
                case 60:
                    stringaMinuti = "1 ora";
                    break;
                case 120:
                    stringaMinuti = "2 ore";
                    break;

            }

            // The second reminder fires the chosen number of minutes before the start, and is
            // skipped if that moment has already passed.
            if (System.DateTime.Compare(System.DateTime.Now,dataPrenotazione.AddMinutes(-1 * minuti)) < 0)
            {
                notification = new NotificationRequest
                {
                    BadgeNumber = 1,
                    Description = "La tua prenotazione effettuata nel salone " + nomeCompletoBottega + " per giorno " + _slot.OraInizio.ToString("g") + " è tra " + stringaMinuti + "!",
                    Title = "Ricordati la tua prenotazione " + nomeCompletoBottega,
                    NotificationId = GetNotificationID(dataPrenotazione.AddMinutes(-1 * minuti)),
                    Schedule = { NotifyTime = dataPrenotazione.AddMinutes(-1 * minuti) },
                    Silent = false
                };

                try
                {
                    NotificationCenter.Current.Show(notification);
                }catch(Exception ex) {}
            }
            
        }

        public static void DeleteNotifiche(SlotPrenotazione _slot)
        {
            DateTime dataPrenotazione = new DateTime(_slot.OraInizio.Year, _slot.OraInizio.Month, _slot.OraInizio.Day, _slot.OraInizio.Hour, _slot.OraInizio.Minute, 0, DateTimeKind.Local);
            // Cancels the day-before ID even if it was never scheduled because it was already
            // past.
            NotificationCenter.Current.Cancel(GetNotificationID(dataPrenotazione.AddHours(-24.0)));

            int minuti = _slot.MinutiPrimaReminder;
            // Must match the default used in AddNotifiche, or the recomputed ID would differ.
            if (minuti == 0)
                minuti = 30;

            try {
                NotificationCenter.Current.Cancel(GetNotificationID(dataPrenotazione.AddMinutes(-1 * minuti)));
            }catch(Exception ex) { }
        }
    }
}
