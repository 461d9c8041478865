/// <summary>
/// Thin wrapper around one save file opened by name at construction. Typed loads fall back to a
/// supplied default, while saves, key checks and Sync are passed straight through.
/// </summary>
public class PersistedFile
{

	private string _fileName;
	private ES3File _file;

	public PersistedFile( string fileName )
	{
		_fileName = fileName;
		_file = new ES3File( _fileName );
	}

	public string getValue( string key, string defaultValue )
	{
		return _file.Load<string>(key, defaultValue);
	}
	
	public T getValue<T>( string key, T defaultValue )
	{
		return _file.Load<T>(key, defaultValue);
	}

	public void Sync()
	{
		_file.Sync();
	}

	public void SetValue<T>(string key, T value)
	{
		_file.Save<T>(key, value);
	}

	public bool HasKey(string key)
	{
		return _file.KeyExists(key);
	}
}
