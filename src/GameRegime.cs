// Режим миссий называется в файлах по-разному (Career, Main, tasks): это одно значение.
public enum GameRegime
{
    Free,
    Tutorial,
    Career,
    Main = Career,
    tasks = Career
}
