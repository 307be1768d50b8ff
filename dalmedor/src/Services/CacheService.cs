/*
 * A static cache of app data kept in Xamarin.Essentials Preferences, with each item stored as JSON
 * under a fixed string key. Most getters read the key first and, on a miss, fetch from ApiService
 * and write the result back through the matching setter. Several entries are wrapped in a Tuple
 * whose first item is the time they were stored. The getters compare that time against a minutes,
 * seconds or same-day limit to decide whether the value is still fresh. All methods share the one
 * Preferences store, so a key written by one method is read by the others.
 */
using dalmedor.Enumerations;
using dalmedor.Models;
using dalmedor.Models.Forum;
using dalmedor.Models.Tracking;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace dalmedor.Services
{
    class BoolResult
    {
        public bool Result { get; set; }
        public bool Success { get; set; }

        /// <summary>
        /// True when either flag is set.
        /// </summary>
        public bool ResultBool { get => Result || Success; }
    }
    public class CacheService
    {
        /// <summary>
        /// Default freshness limit for forum categories, the selection collection and GetCache
        /// entries.
        /// </summary>
        private const int DEFAULT_MAX_CACHE_TIME = 1440; // one day in minutes

        public static void ClearCache()
        {
            // Removes every key in the app's default Preferences, including keys not written by
            // this class.
            Preferences.Clear();
        }

        /// <summary>
        /// The getters are called only for their side effect of fetching and storing missing
        /// entries. A result is looked up only when a registration is found.
        /// </summary>
        public static void RefreshCache()
        {
            GetPerson();
            Registration reg = GetRegistration();
            if (reg!=null)
            {
                GetResult(reg);
            }
        }

        /// <summary>
        /// Reads the cache only and never calls the API. It returns null when nothing is stored.
        /// </summary>
        public static Person GetPerson()
        {
            string json = Preferences.Get("User", "");
            if (!string.IsNullOrWhiteSpace(json))
            {
                return JsonConvert.DeserializeObject<Person>(json);
            }
            return null;
        }

        public static void SetPerson(Person p)
        {
            // Null is ignored, so the stored person cannot be cleared through this method.
            if (p!=null)
            {
                Preferences.Set("User", JsonConvert.SerializeObject(p));
            }
        }
        /// <summary>
        /// The cache is tried first. On a miss, the user is fetched only when
        /// Person.GetUserDalmedorId is positive and there is internet access. Otherwise null is
        /// returned.
        /// </summary>
        public static DalmedorUser GetJogger()
        {
            string json = Preferences.Get("Jogger", "");
            if (!string.IsNullOrWhiteSpace(json))
            {
                return JsonConvert.DeserializeObject<DalmedorUser>(json);
            }
            int userId = Person.GetUserDalmedorId();
            if (userId > 0 && Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                DalmedorUser jogger = ApiService.GetDalmedorUser(userId);
                // SetJogger skips null, so a failed fetch leaves the key empty and the next call
                // tries again.
                SetJogger(jogger);
                return jogger;
            }
            return null;
        }
        public static void SetJogger(DalmedorUser jogger)
        {
            if (jogger != null)
            {
                Preferences.Set("Jogger", JsonConvert.SerializeObject(jogger));
            }

        }
        public static void SetRegistration(Registration reg)
        {
            if (reg != null)
            {
                Preferences.Set("Registration", JsonConvert.SerializeObject(reg));
            }
        }
        public static Registration GetRegistration()
        {
            string json = Preferences.Get("Registration", "");
            if (!string.IsNullOrWhiteSpace(json))
            {
                var registration = JsonConvert.DeserializeObject<Registration>(json);
                // A cached registration counts as incomplete when ExternalRaceId or RaceDates is
                // null, or when RaceDates does not hold exactly three entries. In that case it is
                // replaced by the server copy with the same Id.
                if (registration.ExternalRaceId == null || registration.RaceDates == null || registration.RaceDates.Count != 3)
                {
                    //Get new
                    var regs = ApiService.GetRegistrationsForPerson(CacheService.GetPerson().Id);
                    foreach(Registration r in regs)
                    {
                        if (r.Id == registration.Id)
                        {
                            registration = r;
                            SetRegistration(registration);
                            break;
                        }
                    }
                }
                return registration;
            }

            // If not in cache, search 
            Person person = CacheService.GetPerson();
            if (person == null)
            {
                return null;
            }
            // With nothing cached, a single registration is taken whatever its status. With
            // several, the first Active one is taken; for example, among three where only the
            // second is Active, the second is stored and returned. With none, or none Active, null
            // is returned and nothing is stored.
            List<Registration> registrations = ApiService.GetRegistrationsForPerson(person.Id);
            if (registrations.Count == 1)
            {
                SetRegistration(registrations[0]);
                return registrations[0];
            }
            else if (registrations.Count > 0)
            {
                foreach(Registration r in registrations)
                {
                    if (r.Status == RegistrationStatus.Active)
                    {
                        SetRegistration(r);
                        return r;
                    }
                }
            }
            return null;
        }

        public static void ClearRegistration()
        {
            Preferences.Remove("Registration");
        }

        public static void SetResult(Result r)
        {
            // A null result is written as JSON null, which GetResult() then reads back as null.
            Preferences.Set("Result", JsonConvert.SerializeObject(r));
        }
        internal static Result GetResult(Registration registration)
        {
            if (registration == null)
            {
                return null;
            }
            Result r = GetResult();
            // The cached result is used only when it belongs to the given registration. Otherwise
            // the server is asked.
            if (r != null && r.RegistrationId == registration.Id)
            {
                return r;
            }

            // If not in cache, search 
            Result result = ApiService.GetResultForRegistration(registration.Id);
            // Only a result with a positive Id is stored. On a miss, the previously cached result
            // for another registration stays in place.
            if (result!=null && result.Id > 0)
            {
                SetResult(result);
                return result;
            }
            return null;
        }
        /// <summary>
        /// Not recommended! Use GetResult(Registration registration)
        /// </summary>
        public static Result GetResult()
        {
            // Returns whatever result is stored, without checking which registration it belongs
            // to.
            string json = Preferences.Get("Result", "");
            if (!string.IsNullOrWhiteSpace(json))
            {
                var result=JsonConvert.DeserializeObject<Result>(json);
                if (result!=null)
                {
                return result;
                }
            }

            return null;
        }
        public static void SavePreliminaryResult(Result result)
        {
            // Passing null deletes the stored preliminary result instead of writing JSON null.
            if (result==null)
            {
                Preferences.Remove("PreliminaryResult");
            }
            else
            {
                Preferences.Set("PreliminaryResult", JsonConvert.SerializeObject(result));
            }
        }

        public static Result GetPreliminaryResult()
        {
            string json = Preferences.Get("PreliminaryResult", "");
            if (!string.IsNullOrWhiteSpace(json))
            {
                return JsonConvert.DeserializeObject<Result>(json);
            }
            return null;
        }

        public static void SetLocallySavedWorkouts(List<WorkoutWrapper> list)
        {
            Preferences.Set("LocalWorkouts", JsonConvert.SerializeObject(list));
        }
        public static void ClearLocallySavedWorkouts()
        {
            Preferences.Remove("LocalWorkouts");
        }
        public static void AddWorkoutToLocallySavedWorkouts(WorkoutWrapper workout)
        {
            // Reads the whole list, appends the workout and writes the list back. Duplicates are
            // not checked.
            var wrappers = GetLocallySavedWorkouts();
            wrappers.Add(workout);
            SetLocallySavedWorkouts(wrappers);
        }

        public static List<WorkoutWrapper> GetLocallySavedWorkouts()
        {
            string json = Preferences.Get("LocalWorkouts", string.Empty);
            if (!string.IsNullOrWhiteSpace(json))
            {
                return JsonConvert.DeserializeObject<List<WorkoutWrapper>>(json);
            }
            // An empty list is returned on a miss, so callers such as
            // AddWorkoutToLocallySavedWorkouts can append without a null check.
            return new List<WorkoutWrapper>();
        }
        public static void SetForumCategories(Dictionary<int, string> categories)
        {
            Preferences.Set("ForumCategories", JsonConvert.SerializeObject(new Tuple<DateTime, Dictionary<int, string>>(DateTime.Now, categories)));
        }
        public static async Task<Dictionary<int, string>> GetForumCategoriesAsync(int minutes = DEFAULT_MAX_CACHE_TIME)
        {
            string json = Preferences.Get("ForumCategories", string.Empty);
            if (!string.IsNullOrWhiteSpace(json))
            {
                var categories = JsonConvert.DeserializeObject<Tuple<DateTime, Dictionary<int, string>>>(json);
                // The entry is fresh while its age is under the limit. For example, stored at
                // 10:00 with the default 1440, it is still used the next day at 09:59 (1439
                // minutes) but not at 10:00.
                if ((DateTime.Now - categories.Item1).TotalMinutes < minutes)
                {
                    return categories.Item2;
                }
            }

            // If not in cache, search 
            List<ForumCategory> forumCategories = await ApiService.GetForumCategoriesAsync();
            Dictionary<int, string> CategoryDictionary = new Dictionary<int, string>();
            foreach (ForumCategory fc in forumCategories)
            {
                // Only active categories are kept. A duplicate Id among them would make
                // Dictionary.Add throw.
                if (fc.Active)
                {
                    CategoryDictionary.Add(fc.Id, fc.Name);
                }
            }
            // An empty dictionary is cached too, with a new timestamp, so it is served until it
            // expires.
            SetForumCategories(CategoryDictionary);
            return CategoryDictionary;
        }

        public static void SetForumSettings(ForumSettings forumSettings)
        {
            Preferences.Set("ForumSettings", JsonConvert.SerializeObject(forumSettings));
        }
        public static ForumSettings GetForumSettings()
        {
            string json = Preferences.Get("ForumSettings", string.Empty);
            if (!string.IsNullOrWhiteSpace(json))
            {
                return JsonConvert.DeserializeObject<ForumSettings>(json);
            }
            // On a miss, a new default ForumSettings is returned instead of null and nothing is
            // stored.
            return new ForumSettings();
        }

        /// <summary>
        /// The cache holds one collection whatever dalmedorId is passed, so a collection cached for
        /// another id is still returned while it is fresh.
        /// </summary>
        public static SelectionCollection GetSelectionCollection(int dalmedorId, int minutes = DEFAULT_MAX_CACHE_TIME)
        {
            string json = Preferences.Get("SelectionCollection", string.Empty);
            SelectionCollection collection;
            if (!string.IsNullOrWhiteSpace(json))
            {
                var cachedCollection = JsonConvert.DeserializeObject<Tuple<DateTime, SelectionCollection>>(json);
                // A cached null collection counts as a miss even while its timestamp is fresh.
                if ((DateTime.Now - cachedCollection.Item1).TotalMinutes < minutes && cachedCollection.Item2 != null)
                {
                    return cachedCollection.Item2;
                }
            }
            collection = ApiService.GetSelectionCollection(dalmedorId);
            // A null from the API is not stored, so the next call asks the server again.
            if (collection != null)
            {
                SetSelectionCollection(collection);
            }
            return collection;
        }
        public static void SetSelectionCollection(SelectionCollection collection)
        {
            Preferences.Set("SelectionCollection", JsonConvert.SerializeObject(new Tuple<DateTime, SelectionCollection>(DateTime.Now, collection)));
        }

        public static List<News> GetNews()
        {
            string json = Preferences.Get("News", string.Empty);
            // News has no timestamp and never expires. An empty list is returned on a miss.
            if (!string.IsNullOrEmpty(json))
            {
                return JsonConvert.DeserializeObject<List<News>>(json);
            }
            return new List<News>();
        }
        public static void SetNews(List<News> news)
        {
            Preferences.Set("News", JsonConvert.SerializeObject(news));
        }

        public static List<Goal> GetGoals(out DateTime cacheTime)
        {
            // cacheTime stays at the current time when nothing is stored or the stored value is a
            // plain list without a timestamp.
            cacheTime = DateTime.Now;
            string json = Preferences.Get("Goals", string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return new List<Goal>();
            }
            try
            {
                var goalTuple = JsonConvert.DeserializeObject<Tuple<DateTime, List<Goal>>>(json);
                cacheTime = goalTuple.Item1;
                return goalTuple.Item2;
            }
            catch (Exception)
            {
                // if in an earlier format, read it as a plain list
                return JsonConvert.DeserializeObject<List<Goal>>(json);
            }

        }
        public static void SetGoals(List<Goal> goals)
        {
            Preferences.Set("Goals", JsonConvert.SerializeObject(new Tuple<DateTime, List<Goal>>(DateTime.Now, goals)));
        }

        public static async Task<List<Models.TrainingPlans.PersonalTrainingPlanEntity>> GetPlannedTraining(int planId, int dayIx)
        {
            string json = Preferences.Get("TodaysTraining", string.Empty);
            if (!string.IsNullOrWhiteSpace(json))
            {
                var entities = JsonConvert.DeserializeObject<Tuple<DateTime, List<Models.TrainingPlans.PersonalTrainingPlanEntity>>>(json);
                // Cached entities are reused only when they were stored on the current calendar
                // day, the list is non-empty, and its first entity has the requested plan id and
                // day index.
                if (entities.Item1.Date.Equals(DateTime.Today) && entities.Item2.Count>0 && entities.Item2[0].PersonalTrainingPlanId==planId && entities.Item2[0].DayIndex==dayIx)
                {//Already set today
                    return entities.Item2;
                }
            } 

            //if not already set
            var todaysEntities = await ApiService.GetMyTrainingForDay(planId, dayIx);
            // An empty answer removes the key, so GetTodaysTraining then returns null instead of
            // an older day's list.
            if (todaysEntities.Count > 0 )
            {
                SetTodaysTraining(todaysEntities);
            }
            else
            {
                ClearTodaysTraining();
            }
            return todaysEntities;
        }

        public static List<Models.TrainingPlans.PersonalTrainingPlanEntity> GetTodaysTraining()
        {
            string json = Preferences.Get("TodaysTraining", string.Empty);
            if (!string.IsNullOrWhiteSpace(json))
            {
                var entities = JsonConvert.DeserializeObject<Tuple<DateTime, List<Models.TrainingPlans.PersonalTrainingPlanEntity>>>(json);
                // Unlike GetPlannedTraining, this does not check the plan id or day index; any
                // non-empty list stored today is returned.
                if (entities.Item1.Date.Equals(DateTime.Today) && entities.Item2.Count>0)
                {//Already set today
                    return entities.Item2;
                }
            }
           
            return null;
        }
        public static void SetTodaysTraining(List<Models.TrainingPlans.PersonalTrainingPlanEntity> entities)
        {
            // The entry is stamped with DateTime.Today, midnight, which is enough because readers
            // compare only the date part.
            Preferences.Set("TodaysTraining", JsonConvert.SerializeObject(new Tuple<DateTime, List<Models.TrainingPlans.PersonalTrainingPlanEntity>>(DateTime.Today, entities)));
        }


        public static void ClearTodaysTraining()
        {
            Preferences.Remove("TodaysTraining");
        }

        public static Workout GetWorkout(int id, int seconds = 60)
        {
            Workout cachedWorkout = new Workout();
            string json = Preferences.Get("Workouts", string.Empty);
            if (!string.IsNullOrWhiteSpace(json))
            {
                // Find returns null when no entry matches, and the null-conditional then gives a
                // null workout. An entry matches only when it was stored less than the given
                // number of seconds ago (60 by default) and has the requested WorkoutId.
                cachedWorkout = JsonConvert.DeserializeObject<List<Tuple<DateTime, Workout>>>(json).Find(o => o.Item1.AddSeconds(seconds) > DateTime.Now && o.Item2.WorkoutId == id)?.Item2;
                if (cachedWorkout != null)
                {
                    return cachedWorkout;
                }
            }
            if( Connectivity.NetworkAccess==NetworkAccess.Internet)
            {
                cachedWorkout = ApiService.GetWorkout(id);
                // The fetched workout is cached only when its WorkoutId equals the requested id.
                // It is returned either way.
                if (cachedWorkout.WorkoutId == id)
                {
                    SetWorkout(cachedWorkout);
                }
                return cachedWorkout;
            }
            // Offline, an empty Workout is returned instead of null.
            return new Workout();
        }
        public static void SetWorkout(Workout workout)
        {
            List<Tuple<DateTime, Workout>> workouts = new List<Tuple<DateTime, Workout>>();
            string json = Preferences.Get("Workouts", string.Empty);
            if (!string.IsNullOrWhiteSpace(json))
            {
                workouts = JsonConvert.DeserializeObject<List<Tuple<DateTime, Workout>>>(json);
                // Any older entry with the same WorkoutId is removed, so each id appears once,
                // with the newest timestamp at the end.
                int index = workouts.FindIndex(o => o.Item2.WorkoutId == workout.WorkoutId);
                if (index != -1)
                {
                    workouts.RemoveAt(index);
                }
            }
            workouts.Add(new Tuple<DateTime, Workout>(DateTime.Now, workout));
            // At most ten workouts are kept. Adding an eleventh drops the entry at index 0, which
            // is the oldest by insertion.
            if (workouts.Count > 10)
            {
                workouts.RemoveAt(0);
            }
            Preferences.Set("Workouts", JsonConvert.SerializeObject(workouts));
        }

        public static void SetCache(string name, object obj)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            // A null object deletes the key instead of storing a timestamped null. A blank name is
            // ignored.
            if (obj == null)
            {
                DeleteCache(name);
            }
            else
            {
                Preferences.Set(name, JsonConvert.SerializeObject(new Tuple<DateTime, object>(DateTime.Now, obj)));
            }
        }
        public static object GetCache(string name, object type, int minutes = DEFAULT_MAX_CACHE_TIME)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            string json = Preferences.Get(name, "");
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // Item2 comes back as whatever Json.NET builds for type object, such as a JObject for
            // a stored class, so callers convert it themselves.
            var cachedObject = JsonConvert.DeserializeObject<Tuple<DateTime, object>>(json);
            if ((DateTime.Now - cachedObject.Item1).TotalMinutes < minutes)
            {
                return cachedObject.Item2;
            }
            // An expired entry returns null but stays in Preferences until it is overwritten or
            // deleted.
            return null;
        }
        public static void DeleteCache(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            Preferences.Remove(name);
        }
    }
}
