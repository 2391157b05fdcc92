// Stand-in for the Android host (not on this machine): the device behind MAUI Essentials.
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace Android;

sealed class Phone : IPreferences, ISecureStorage, IConnectivity, IFileSystem, ILauncher, IBrowser, IPhoneDialer, IAppInfo, IGeolocation, IMediaPicker
{
    static readonly object Gate = new();

    public static void Install(Looper looper)
    {
        var phone = new Phone();
        foreach (var type in new[] { typeof(Preferences), typeof(SecureStorage), typeof(Launcher), typeof(Browser), typeof(PhoneDialer), typeof(Geolocation), typeof(MediaPicker) })
            Set(type, "SetDefault", phone);
        foreach (var type in new[] { typeof(Connectivity), typeof(FileSystem), typeof(AppInfo) })
            Set(type, "SetCurrent", phone);
        Set(typeof(VersionTracking), "SetDefault", [null]);
        Set(typeof(MainThread), "SetCustomImplementation", () => !looper.IsDispatchRequired, (Action<Action>)(a => looper.Dispatch(a)));
        DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new FontSizes());
        AndroidHost.ConnectivityChanged = () => phone.ConnectivityChanged?.Invoke(phone, new ConnectivityChangedEventArgs(phone.NetworkAccess, phone.ConnectionProfiles));
    }

    static void Set(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

    static string PathOf(string name) => Path.Combine(AndroidHost.AppDataDirectory, "shared_prefs", name + ".json");

    static Dictionary<string, string> Load(string path) =>
        File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();

    static T Edit<T>(string path, Func<Dictionary<string, string>, T> edit)
    {
        lock (Gate)
        {
            var values = Load(path);
            var result = edit(values);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
            return result;
        }
    }

    static string Read(string path, string key)
    {
        lock (Gate)
            return Load(path).GetValueOrDefault(key);
    }

    static string Folder(string name) => Directory.CreateDirectory(Path.Combine(AndroidHost.AppDataDirectory, name)).FullName;

    static Task<bool> Open(string kind, string address)
    {
        AndroidHost.Opened.Add(address);
        AndroidHost.Print($"{kind}: {address}");
        return Task.FromResult(true);
    }

    static void Require(string permission)
    {
        if (!AndroidHost.GrantedPermissions.Contains(permission))
            throw new PermissionException($"{permission} was not granted.");
    }

    // Preferences: one file per shared name.
    public bool ContainsKey(string key, string sharedName = null) => Read(PathOf(sharedName ?? "default"), key) != null;

    /// <summary>
    /// Preferences live in a JSON file per shared name, with every value kept as a string, rather
    /// than in Android's SharedPreferences.
    /// </summary>
    public void Remove(string key, string sharedName = null) => Edit(PathOf(sharedName ?? "default"), v => v.Remove(key));

    public void Clear(string sharedName = null) => Edit(PathOf(sharedName ?? "default"), v => { v.Clear(); return 0; });

    public void Set<T>(string key, T value, string sharedName = null) => Edit(PathOf(sharedName ?? "default"), v => v[key] = value switch
    {
        null => null,
        DateTime time => time.ToBinary().ToString(CultureInfo.InvariantCulture),
        DateTimeOffset time => time.ToString("O", CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString(),
    });

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        var text = Read(PathOf(sharedName ?? "default"), key);
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return text == null ? defaultValue
            : type == typeof(DateTime) ? (T)(object)DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
            : type == typeof(DateTimeOffset) ? (T)(object)DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
            : (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // SecureStorage: one file beside the preferences.
    public Task<string> GetAsync(string key) => Task.FromResult(Read(PathOf("secure_storage"), key));

    /// <summary>
    /// Values are written as plain JSON text beside the preferences, without the Android Keystore
    /// encryption that MAUI's SecureStorage uses.
    /// </summary>
    public Task SetAsync(string key, string value) => Task.FromResult(Edit(PathOf("secure_storage"), v => v[key] = value));

    public bool Remove(string key) => Edit(PathOf("secure_storage"), v => v.Remove(key));

    public void RemoveAll() => Clear("secure_storage");

    // Connectivity: online unless switched off on the host.
    public IEnumerable<ConnectionProfile> ConnectionProfiles => AndroidHost.IsOnline ? [ConnectionProfile.WiFi] : [];
    public NetworkAccess NetworkAccess => AndroidHost.IsOnline ? NetworkAccess.Internet : NetworkAccess.None;
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

    // FileSystem: folders of the app data folder; package files beside the app.
    public string CacheDirectory => Folder("cache");
    public string AppDataDirectory => Folder("files");

    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

    // Launcher, Browser, PhoneDialer: each address opened is kept.
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    /// <summary>
    /// Nothing is launched: the launcher, browser, dialer and settings calls only record and print
    /// the address, the task-returning ones report true, and CanOpenAsync says true for any URI.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri) => Open("launcher", uri.ToString());

    public Task<bool> OpenAsync(OpenFileRequest request) => Open("launcher", request.File.FullPath);

    public Task<bool> TryOpenAsync(Uri uri) => Open("launcher", uri.ToString());

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open("browser", uri.ToString());

    public bool IsSupported => true;

    public void Open(string number) => Open("dialer", "tel:" + number);

    // AppInfo
    public string PackageName => "com.valvirel.mobile";
    public string Name => "ValviRel";
    public string VersionString => "1.0.0";
    public Version Version => new(1, 0, 0);
    public string BuildString => "1";
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public void ShowSettingsUI() => Open("settings", "package:" + PackageName);

    // Geolocation: the position the host is given.
    public bool IsListeningForeground => false;
    public bool IsEnabled => AndroidHost.LocationEnabled;

    /// <summary>
    /// Foreground listening is not supported here: StartListeningForegroundAsync returns false and
    /// handlers added to these events are dropped, while MAUI on Android can listen.
    /// </summary>
    public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }
    public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }

    public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(AndroidHost.Location);

    public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
    {
        Require(Manifest.Permission.AccessFineLocation);
        if (!IsEnabled)
            throw new FeatureNotEnabledException("Location services are off.");
        return Task.FromResult(AndroidHost.Location);
    }

    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);

    public void StopListeningForeground()
    {
    }

    // MediaPicker: the picture the host is given, or null (cancelled).
    public bool IsCaptureSupported => true;

    public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Picture("picked");

    public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => await Picture("picked") is { } file ? [file] : [];

    public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
    {
        Require(Manifest.Permission.Camera);
        return Picture("camera");
    }

    /// <summary>
    /// Video picking and capture always give no file, as if cancelled.
    /// </summary>
    public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);

    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => Task.FromResult(new List<FileResult>());

    public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);

    static Task<FileResult> Picture(string kind)
    {
        AndroidHost.Print($"{kind}: {AndroidHost.PictureFile ?? "cancelled"}");
        return Task.FromResult(AndroidHost.PictureFile == null ? null : new FileResult(AndroidHost.PictureFile));
    }
}

// Android's named font sizes, in device-independent units.
#pragma warning disable CS0612, CS0618
sealed class FontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Header => 96,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        NamedSize.Caption => 12,
        _ => 14
    };
}
