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

    public static string GenerateName()
    {
        return firstNames[Random.Range(0, firstNames.Length)] + " " + lastNames[Random.Range(0, lastNames.Length)];
    }

    /// <summary>
    /// Lower-case letters and digits only, so that login + "@mail.example" is a valid e-mail.
    /// </summary>
    public static string GenerateLogin()
    {
        return (firstNames[Random.Range(0, firstNames.Length)] + lastNames[Random.Range(0, lastNames.Length)]).ToLowerInvariant() + Random.Range(100, 10000);
    }
}
