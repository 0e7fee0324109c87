// Stands in for the Tenjin attribution SDK: each call is recorded, nothing is sent.
using UnityEngine;

public static class Tenjin
{
    public static BaseTenjin getInstance(string apiKey)
    {
        Engine.Record("Tenjin: getInstance " + apiKey);
        return new BaseTenjin();
    }
}

public class BaseTenjin
{
    public void Connect() { Engine.Record("Tenjin: Connect"); }
}
