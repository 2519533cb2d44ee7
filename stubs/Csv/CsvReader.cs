// Stand-in for the Csv package (not to be had here): the code only imports this type statically and calls nothing on it.
namespace Csv;

public static class CsvReader
{
}
