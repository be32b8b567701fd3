#:project ../src/RenbeNo.csproj
using RenbeNo;

// Prints the LENGTH bytes of FILE found at OFFSET.
using FileStream file = File.OpenRead(args[0]);
file.Position = long.Parse(args[1]);
using Stream output = Console.OpenStandardOutput();
new BoundedStream(file, long.Parse(args[2])).CopyTo(output);
