using UnityEngine;

/// <summary>
/// Random names for survivors and opponents' nicks, and logins for generated players.
/// </summary>
public static class Names
{
    private static readonly string[] firstNames =
    {
        "Alex", "Ben", "Chris", "Dan", "Eddie", "Frank", "George", "Harry", "Ivan", "Jack",
        "Kate", "Leo", "Mike", "Nick", "Oleg", "Paul", "Rick", "Sam", "Tom", "Victor",
        "Anna", "Betty", "Clara", "Diana", "Emma", "Julia", "Lucy", "Maria", "Nina", "Olga"
    };

    private static readonly string[] lastNames =
    {
        "Smith", "Brown", "Miller", "Wilson", "Moore", "Taylor", "Clark", "Hall", "Young", "King",
        "Wright", "Green", "Baker", "Adams", "Nelson", "Carter", "Mitchell", "Turner", "Parker", "Evans"
    };

    private static readonly string[] ruMaleNames =
    {
        "Алексей", "Андрей", "Борис", "Виктор", "Дмитрий", "Иван", "Игорь", "Михаил", "Николай", "Олег",
        "Павел", "Сергей"
    };

    private static readonly string[] ruFemaleNames =
    {
        "Анна", "Вера", "Елена", "Ирина", "Мария", "Наталья", "Ольга", "Светлана", "Татьяна", "Юлия"
    };

    /// <summary>
    /// A woman's surname adds "а" (Иванов, Иванова).
    /// </summary>
    private static readonly string[] ruLastNames =
    {
        "Иванов", "Петров", "Смирнов", "Кузнецов", "Попов", "Соколов", "Лебедев", "Козлов", "Новиков", "Морозов",
        "Волков", "Васильев", "Зайцев", "Павлов", "Семёнов", "Голубев", "Виноградов", "Богданов", "Орлов", "Федоров"
    };

    /// <summary>
    /// A name in the current language: Russian names for RU, the names above otherwise.
    /// </summary>
    public static string GenerateName()
    {
        if (Locale.currentLanguage == Locale.Lang.RU)
        {
            int first = Random.Range(0, ruMaleNames.Length + ruFemaleNames.Length);
            string last = ruLastNames[Random.Range(0, ruLastNames.Length)];
            return first < ruMaleNames.Length ? ruMaleNames[first] + " " + last : ruFemaleNames[first - ruMaleNames.Length] + " " + last + "а";
        }
        return firstNames[Random.Range(0, firstNames.Length)] + " " + lastNames[Random.Range(0, lastNames.Length)];
    }

    /// <summary>
    /// Lower-case Latin letters and digits only, in any language, so that login + "@mail.example"
    /// is a valid e-mail.
    /// </summary>
    public static string GenerateLogin()
    {
        return (firstNames[Random.Range(0, firstNames.Length)] + lastNames[Random.Range(0, lastNames.Length)]).ToLowerInvariant() + Random.Range(100, 10000);
    }
}
